/*
 * Google Play receipt fields: order id, purchase token, product id and package name; unlike
 * AppleReceipt, it does not extend InAppPurchaseReceipt.
 */
namespace BelbeLor.Core.Data.Models.IAP
{
    public class GoogleReceipt
    {
        public string OrderId { get; set; }

        public string PurchaseToken { get; set; }

        public string ProductId { get; set; }

        public string PackageName { get; set; }
    }
}
