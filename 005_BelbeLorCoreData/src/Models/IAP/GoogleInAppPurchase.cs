/*
 * Google Play purchase payload: id, purchase token, product, package name, and long transaction
 * and expiration dates.
 */
namespace BelbeLor.Core.Data.Models.IAP
{
    public class GoogleInAppPurchase
    {
        public string Id { get; set; }

        public string PurchaseToken { get; set; }

        public string ProductId { get; set; }

        public long TransactionDate { get; set; }

        public long ExpirationDate { get; set; }

        public string PackageName { get; set; }
    }
}
