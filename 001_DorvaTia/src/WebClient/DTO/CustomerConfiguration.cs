/*
 * Plain settable property holders: one for customer notification, phone, city and personal-number
 * settings, and one for a registration id.
 */
namespace DorvaTia.WebClient.DTO
{
	public class CustomerConfiguration
	{
		public bool EnableAutoNotifications { get; set; }
		public bool EnableSMSCriticalNotifications { get; set; }
		public string PhoneNumber { get; set; }
		public int City { get; set; }
		public string PersonalNumber { get; set; }
	}

	public class Registration
	{
		public Registration()
		{
		}

		public string RegistrationId { get; set; }
	}
}
