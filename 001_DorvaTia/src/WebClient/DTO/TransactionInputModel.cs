/*
 * Carries the service code, AbonentCode and decimal amount for one transaction.
 */
namespace DorvaTia.WebClient.DTO
{
	public class TransactionInputModel
	{	
		public string ServiceCode { get; set; }
		public string AbonentCode { get; set; }
		public decimal Amount { get; set; }
	}
}
