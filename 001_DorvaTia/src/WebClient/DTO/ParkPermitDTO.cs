/*
 * Shape server data about parking permits, parking penalties, penalty details and patrol
 * penalties. Several records carry a date both as server text and as a typed DateTime. The
 * interface properties read the typed date and format it as dd/MM/yyyy, where the "/" becomes the
 * current culture's date separator. Payment state is read by searching Status for Georgian words,
 * and it picks the background colour. The criticality colour comes from
 * App.GetCriticalityColorByDaysLeft applied to DaysLeft.
 */
using System;
using Xamarin.Forms;
using DorvaTia.Extras;
using DorvaTia.Extras.Model.Interfaces;
using System.Linq;

namespace DorvaTia.WebClient.DTO
{
	public class ParkPermitDTO
	{
		public string Period { get; set; }
		public string ActivationDate { get; set; }
		public string DueDate { get; set; }
		public DateTime DueDateValue { get; set; }
		public string GiftPermit { get; set; }
		public int DaysLeft { get; set; }
		public double? Amount { get; set; }
		public DateTime? ActivationDateValue { get; set; }
		public string PaymentServiceCode { get; set; }
		public string ProviderName { get; set; }
	}

	/// <summary>
	/// Parking penalty exposed through ICTParkFee; Status must be non-null, because IsPaid and
	/// IsProcessing call Contains on it.
	/// </summary>
	public class ParkPenaltyDTO : ICTParkFee
	{
		public string ReceiptNumber { get; set; }
		public string Date { get; set; }
		public DateTime DateValue {get;set;}
		public string Status { get; set; }
		public bool? Towed { get; set; }
		public int DaysLeft { get; set; }
		public string PaymentServiceCode { get; set; }
		public string ProviderName { get; set; }
		public double Amount { get; set; }
		public decimal? AllAmount { get; set; }

		public string IFeeNumber { get { return ReceiptNumber; } }
		/// <summary>
		/// AllAmount wins when present; otherwise the double Amount is converted to decimal. For
		/// example, AllAmount null and Amount 25.5 give 25.5m.
		/// </summary>
		public decimal IPrice { get { return AllAmount != null ? AllAmount.Value : (decimal)Amount; } }
		public string IDateFine { get { return DateValue.ToString("dd/MM/yyyy"); } }
		public int IDaysPassed { get { return DaysLeft; } }
		public bool IsPaid { get { return Status.Contains("გადახდილი"); } }
		/// <summary>
		/// Paid is tested first, so a status matching both words is green rather than yellow. A
		/// status matching neither is purple.
		/// </summary>
		public Color IPayBgColor { get { return IsPaid ? App.ColOkGreen : IsProcessing ? App.ColWarninYellow : App.DeepPurpleColor; } }
		public string IPaymentServiceCode { get { return PaymentServiceCode; } }
		public Color IFeeCriticalityColor { get { return App.GetCriticalityColorByDaysLeft (DaysLeft); } }

		public bool IsProcessing => Status.Contains("მუშავდება");
		/// <summary>
		/// Shows the processing word when processing and the paid word otherwise, without checking
		/// IsPaid.
		/// </summary>
		public string NonNumberedLabelText  => IsProcessing ? "მუშავდება" : "გადახდილია";

		/// <summary>
		/// True when the status contains either the paid or the processing word.
		/// </summary>
		public bool IsAllOk => IsPaid || IsProcessing;
	}

	public class ParkDetailDTO
	{
		public string ReceiptNumber { get; set; }
		public string Date { get; set; }
		public DateTime DateValue { get; set; }
		public bool? Towed { get; set; }
		public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string,string>> Attributes { get; set; }
		public System.Collections.Generic.List<string> Images { get; set; } 
		public string Status { get; set; }
		public int DaysLeft { get; set; }
		public decimal? Amount { get; set; }
		public decimal? PenaltyAmount { get; set; } 
		public decimal? AllAmount { get; set; } 

		/// <summary>
		/// Builds a new list on every read. It holds four fixed rows (receipt, date, status, days
		/// left), then every Attributes pair in its original order. A null Attributes adds nothing.
		/// For example, DaysLeft 5 gives the value "5" followed by the Georgian day word.
		/// </summary>
		public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string,string>> Merged
		{
			get 
			{
				var arr = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string,string>>();	
				arr.Add(new System.Collections.Generic.KeyValuePair<string, string>("ქვითარი", ReceiptNumber));
				arr.Add(new System.Collections.Generic.KeyValuePair<string, string>("მიღების თარიღი", Date));
				arr.Add(new System.Collections.Generic.KeyValuePair<string, string>("სტატუსი", Status));
				
				arr.Add(new System.Collections.Generic.KeyValuePair<string, string>("დარჩენილია", 
					string.Format ("{0} დღე", DaysLeft)));
				if(Attributes!=null)
					arr.AddRange (Attributes);

				return arr;
			} 
		}
	}

	public class PatrolPenaltyDTO : IPoliceFee
	{
		public string ReceiptNumber { get; set; }
		public string Date { get; set; }
		public DateTime DateValue { get; set; }
		public string Amount { get; set; }
		public string Status { get; set; }
		public bool? IsVideo { get; set; }
		public int DaysLeft { get; set; }
		public string ViolationCode { get; set; }
		public string PaymentServiceCode { get; set; }
		public string ProviderName { get; set; }
		public double? AmountValue { get; set; }
		public string PenaltyAmount { get; set; }
		public double AllAmount { get; set; }

		public string IFeeNumber { get { return ReceiptNumber; } }
		public string IMuxli { get { return ViolationCode; } }
		public string ICeateDate { get { return DateValue.ToString ("dd/MM/yyyy"); } }
		/// <summary>
		/// Reports AllAmount, not the string Amount or the nullable AmountValue.
		/// </summary>
		public double IFeeAmount { get { return AllAmount; } }
		public string IDaysLeft { get { return DaysLeft.ToString (); } }
		/// <summary>
		/// The search word differs from the one ParkPenaltyDTO uses, and there is no processing
		/// state, so the colour is only green or purple.
		/// </summary>
		public bool IsPaid { get { return Status.Contains ("გადახდილია"); } }
		public Color IPayBgColor { get { return IsPaid ? App.ColOkGreen : App.DeepPurpleColor; } }
		/// <summary>
		/// A null IsVideo counts as false.
		/// </summary>
		public bool IHaveVideo { get { return IsVideo.GetValueOrDefault (); } }
		public string IServiceCode { get { return PaymentServiceCode; } }
		public Color IFeeCriticalityColor { get { return App.GetCriticalityColorByDaysLeft (DaysLeft); } }
	}
}
