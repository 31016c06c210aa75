/*
 * Base receipt carrying bundle and product ids, extended by AppleReceipt.
 */
namespace BelbeLor.Core.Data.Models.IAP
{
    public class InAppPurchaseReceipt
    {
        public string BundleId { get; set; }

        public string ProductId { get; set; }
    }
}
