/*
 * Apple verification result: transaction and original transaction ids, receipt data, and an expiry
 * flag.
 */
namespace BelbeLor.Core.Data.Models.IAP
{
    public class AppleVerifiedResponse
    {
        public string TransactionId { get; set; }

        public string OriginalTransactionId { get; set; }

        public string ReceiptData { get; set; }

        public bool IsExpired { get; set; }
    }
}
