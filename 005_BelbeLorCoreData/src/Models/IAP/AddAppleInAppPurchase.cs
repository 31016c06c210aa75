/*
 * Apple purchase payload with product, transaction and receipt data, a long transaction date,
 * subscription length in days, and a bundle id.
 */
namespace BelbeLor.Core.Data.Models.IAP
{
    public class AddAppleInAppPurchase
    {
        public string ProductId { get; set; }

        public string TransactionId { get; set; }

        public string ReceiptData { get; set; }

        public long TransactionDate { get; set; }

        public int SubscriptionDays { get; set; }

        public string BundleId { get; set; }
    }
}
