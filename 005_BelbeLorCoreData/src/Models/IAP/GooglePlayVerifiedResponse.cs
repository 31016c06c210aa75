/*
 * Google Play verification result with a purchase token, a product id, and a long expiration date.
 */
namespace BelbeLor.Core.Data.Models.IAP
{
    public class GooglePlayVerifiedResponse
    {
        public string PurchaseToken { get; set; }

        public string ProductId { get; set; }

        public long ExpirationDate { get; set; }
    }
}
