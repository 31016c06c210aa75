// Stands in for the app's backend's receipt checks with the App Store and Google Play, which cannot be reached: every receipt is unpaid unless a test's own call sets it paid.
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelriZo.Server
{
    public record Receipt(string Token, string ProductId, DateTimeOffset Expires);

    public static class StoreReceipts
    {
        private static readonly ConcurrentDictionary<string, Receipt> Paid = new ConcurrentDictionary<string, Receipt>();
        private static readonly ConcurrentDictionary<string, DateTimeOffset> PaidProducts = new ConcurrentDictionary<string, DateTimeOffset>();

        /// <summary>
        /// Makes the store report the receipt (a Google Play purchase token or App Store signed
        /// data) paid for the product until the given time.
        /// </summary>
        public static void SetPaid(string receipt, string productId, DateTimeOffset expires)
        {
            Paid[receipt] = new Receipt(receipt, productId, expires);
        }

        /// <summary>
        /// Makes the store report every receipt of the product paid until the given time, for a
        /// purchase whose receipt the app's store makes while it buys.
        /// </summary>
        public static void SetProductPaid(string productId, DateTimeOffset expires)
        {
            PaidProducts[productId] = expires;
        }

        /// <summary>
        /// What the store reports for a receipt of a product: null when unpaid. Google Play's
        /// signed data is the purchase's JSON, which names its purchase token and product.
        /// </summary>
        internal static Receipt Check(string receipt, string productId)
        {
            if (string.IsNullOrEmpty(receipt))
            {
                return null;
            }

            if (!Paid.ContainsKey(receipt))
            {
                try
                {
                    var purchase = JObject.Parse(receipt);
                    receipt = (string)purchase["purchaseToken"] ?? receipt;
                    productId = (string)purchase["productId"] ?? productId;
                }
                catch (JsonException)
                {
                }
            }

            if (Paid.TryGetValue(receipt, out var paid))
            {
                return paid;
            }

            return productId != null && PaidProducts.TryGetValue(productId, out var expires) ? new Receipt(receipt, productId, expires) : null;
        }
    }
}
