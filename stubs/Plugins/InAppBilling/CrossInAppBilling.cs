// Stands in for Plugin.InAppBilling, which is not served: a store that lists the products asked for but refuses payment, unless a test's own call sets it paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();

        public static bool IsSupported => true;
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases);

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase);

        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public enum ItemType
    {
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Restored
    }

    public enum PurchaseError
    {
        ServiceUnavailable,
        PaymentNotAllowed,
        InvalidPurchase
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string LocalizedPrice { get; set; }

        public bool HasIntroductoryPrice { get; set; }

        public string LocalizedIntroductoryPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }

        public DateTime TransactionDateUtc { get; set; }

        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        /// <summary>
        /// The price of one month; a product costs this for each month its id names.
        /// </summary>
        private const decimal MonthlyPrice = 2.99m;

        private readonly List<KeyValuePair<ItemType, InAppBillingPurchase>> purchases = new List<KeyValuePair<ItemType, InAppBillingPurchase>>();
        private bool connected;
        private bool paid;

        /// <summary>
        /// Makes the store take (true) or refuse (false) payment.
        /// </summary>
        public void SetPaid(bool paid)
        {
            this.paid = paid;
        }

        public Task<bool> ConnectAsync(bool enablePendingPurchases)
        {
            connected = true;
            return Task.FromResult(connected);
        }

        public Task DisconnectAsync()
        {
            connected = false;
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            EnsureConnected();
            // Products come from the ids alone, not from a store: each distinct id gives one,
            // priced by CreateProduct, and an id no store knows still gets a product.
            return Task.FromResult<IEnumerable<InAppBillingProduct>>(productIds.Distinct().Select(CreateProduct).ToArray());
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            EnsureConnected();
            lock (purchases)
            {
                // Only purchases made by this instance since it started are returned; nothing is
                // kept across runs, unlike the store.
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.Where(p => p.Key == itemType).Select(p => p.Value).ToArray());
            }
        }

        public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase)
        {
            EnsureConnected();
            if (!paid)
            {
                throw new InAppBillingPurchaseException(PurchaseError.PaymentNotAllowed, "The store refused the payment.");
            }

            var purchase = new InAppBillingPurchase
            {
                Id = "GPA." + Guid.NewGuid().ToString("N"),
                ProductId = productId,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                TransactionDateUtc = DateTime.UtcNow,
                State = PurchaseState.Purchased
            };
            var receipt = $"{{\"orderId\":\"{purchase.Id}\",\"productId\":\"{productId}\",\"purchaseTime\":{new DateTimeOffset(purchase.TransactionDateUtc).ToUnixTimeMilliseconds()},\"purchaseToken\":\"{purchase.PurchaseToken}\"}}";
            string signature;
            using (var sha = SHA256.Create())
            {
                // The signature is a base64 SHA-256 hash of the receipt, not the store's RSA
                // signature, so a verifier that checks it against Google Play's key rejects it.
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(receipt)));
            }

            if (!await verifyPurchase.VerifyPurchase(receipt, signature, productId, purchase.Id))
            {
                throw new InAppBillingPurchaseException(PurchaseError.InvalidPurchase, "The purchase was not verified.");
            }

            lock (purchases)
            {
                purchases.Add(new KeyValuePair<ItemType, InAppBillingPurchase>(itemType, purchase));
            }

            return purchase;
        }

        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
        {
            EnsureConnected();
            lock (purchases)
            {
                return Task.FromResult(purchases.Any(p => p.Value.PurchaseToken == purchaseToken));
            }
        }

        private void EnsureConnected()
        {
            if (!connected)
            {
                throw new InAppBillingPurchaseException(PurchaseError.ServiceUnavailable, "The store is not connected.");
            }
        }

        /// <summary>
        /// A product id names its period, e.g. "app.1month" or "app.1year"; an id without one is a
        /// one-month product.
        /// </summary>
        private static InAppBillingProduct CreateProduct(string productId)
        {
            var period = Regex.Match(productId, @"(\d+)\s*(month|year)", RegexOptions.IgnoreCase);
            // For "app.1year" the match gives 1 and year, so 12 months at 2.99, shown as "$35.88".
            var months = period.Success
                ? int.Parse(period.Groups[1].Value) * (string.Equals(period.Groups[2].Value, "year", StringComparison.OrdinalIgnoreCase) ? 12 : 1)
                : 1;
            return new InAppBillingProduct
            {
                ProductId = productId,
                Name = productId,
                Description = $"{months} month(s)",
                LocalizedPrice = (MonthlyPrice * months).ToString("C", CultureInfo.GetCultureInfo("en-US"))
            };
        }
    }
}
