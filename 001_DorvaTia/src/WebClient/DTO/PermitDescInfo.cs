/*
 * Describes a permit offer: its payment service code, car type, period text and price.
 */
namespace DorvaTia.WebClient.DTO
{
	public class PermitDescInfo
	{
		public string PaymentServiceCode { get; set; }
		public string CarType { get; set; }
		public string PeriodDescription { get; set; }
		public decimal Price { get; set; }
	}
}
