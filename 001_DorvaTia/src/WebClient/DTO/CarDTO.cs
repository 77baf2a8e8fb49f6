/*
 * Maps one car record from the web client into the display values the IMyCar interface asks for.
 * Raw fields are filled from the data; each I-prefixed or upper-case property recomputes its text,
 * colour or image from them on every read. Nullable penalty and permit counts drive three pairs of
 * properties: a count or the "- -" placeholder, a warning colour, and an availability flag. No
 * state is cached, so changing a raw field changes every property derived from it.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using DorvaTia.Extras;
using DorvaTia.Extras.Markups;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.Extras.Settings;

namespace DorvaTia.WebClient.DTO
{
	public class CarDTO : IMyCar
	{
		/// <summary>
		/// Shown instead of a count whenever that count is null.
		/// </summary>
		const string N_A = "- -";

		public int Id { get; set; }
		public int? PatrolPenalties { get; set; }
		public int? CTParkPenalties { get; set; }
		public int? CTParkPermitDaysLeft { get; set; }
		public string Level { get; set; }
		public string Manufacturer { get; set; }
		public string Model { get; set; }
		public string Year { get; set; }
		public string LogoURL { get; set; }
		public string StateNumber { get; set; }

		public string IImageUrl { get { return LogoURL ?? string.Empty; } }
		public string ICarNumber { get { return StateNumber.TryGetUpperCaseOrGetEmpty(); } }
		/// <summary>
		/// Model comes first, then Manufacturer, each added only when not blank. For example, Model
		/// "Camry" and Manufacturer "Toyota" give "Camry Toyota" before upper-casing. A lone Model
		/// keeps its trailing space.
		/// </summary>
		public string ICarName
		{
			get
			{
				string carName = string.Empty;
				if (!string.IsNullOrWhiteSpace(Model))
					carName += $"{Model} ";
				if (!string.IsNullOrWhiteSpace(Manufacturer))
					carName += $"{Manufacturer}";		
				return carName.TryGetUpperCaseOrGetEmpty();
			}
		}
		public string TechPassportNumber { get; set; }
		public string ITechNumber { get { return TechPassportNumber.TryGetUpperCaseOrGetEmpty(); } }

		public string IParkingFineCount => CTParkPenalties == null ? N_A : CTParkPenalties.ToString();
		/// <summary>
		/// A null count also compares unequal to 0, so both a missing and a nonzero count give red.
		/// Only an exact 0 gives gray.
		/// </summary>
		public Color IParkingFineColor => CTParkPenalties != 0 ? App.ColWarningRed : App.ColNormalGray;
		public string IPoliceFineCount => PatrolPenalties == null ? N_A : PatrolPenalties.ToString();
		public Color IPoliceFineColor => PatrolPenalties != 0 ? App.ColWarningRed : App.ColNormalGray;
		public string IParkingDaysLeft => CTParkPermitDaysLeft == null ? N_A : CTParkPermitDaysLeft.ToString();
		/// <summary>
		/// The checks run in order: null is gray, under 15 is red, 15 to 34 is yellow, and 35 or
		/// more is green. For example, 20 days fails the first test and passes the second, so it is
		/// yellow.
		/// </summary>
		public Color IParkingDaysColor
		{
			get
			{
				if (CTParkPermitDaysLeft == null)
					return App.ColNormalGray;
				if (CTParkPermitDaysLeft < 15)
					return App.ColWarningRed;
				if (CTParkPermitDaysLeft < 35)
					return App.ColWarninYellow;
				return App.ColOkGreen;
			}
		}
		public string IOtherCount => "-";
		public Color IOtherColor => App.ColNormalGray;

		/// <summary>
		/// True whenever InstanceHolder.UserPrivateNumber is null or blank.
		/// </summary>
		public bool IIsPoliceWarning => string.IsNullOrWhiteSpace (InstanceHolder.UserPrivateNumber);

		/// <summary>
		/// A blank Level or "0" gives an empty string; any other Level is shown with a Georgian
		/// suffix.
		/// </summary>
		public string IAchievementText => !string.IsNullOrWhiteSpace(Level) && Level!="0" ? string.Format("{0} თვე", Level) : string.Empty;

		public ImageSource IImageSource
		{
			get
			{
				try
				{
					return new UriImageSource { Uri = new Uri("http://" + IImageUrl) };
				}
				catch
				{
					return (ImageSource)new ImageFromResource { Source = "DorvaTia.Images.List.noImage.png" }.ProvideValue(null);
				}
				
			}
		}

		/// <summary>
		/// With a car name, line one is the name and line two is the tech number. Without a name,
		/// the tech number moves up to line one and line two shows a fixed Georgian label.
		/// </summary>
		public string LINEONE
		{
			get{ return this.ICarName.IsNotEmpty() ? ICarName : ITechNumber; }	
		}
		public string LINETWO
		{
			get { return this.ICarName.IsEmpty() ? "მარკა - მოდელი" : ITechNumber; }	
		}
		public int? IAchievementCount
		{
			get 
			{ 
				int? ach = null;
				int tester;
				// Level must parse as a whole integer, so "12" gives 12. A null Level or text such
				// as "abc" leaves the result null.
				if (int.TryParse (Level, out tester))
					ach = tester;

				return ach; 
			}
		}
		public bool IsPoliceDataAvailable => PatrolPenalties != null;
		public bool IsParkingFineAvailable => CTParkPenalties != null;
		public bool IsParkingPermitAvailable => CTParkPermitDaysLeft != null;
	}
}
