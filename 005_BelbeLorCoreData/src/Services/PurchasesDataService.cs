/*
 * Reports and verifies in-app purchases through two REST resources: appstore for Apple and
 * googleplay for Google. Each method serializes a request model to JSON and sends it to a sub-path
 * (completed, refresh or verify). A non-null response becomes true, a verification result or a raw
 * string, depending on the method. A null response gives false from the add and Google refresh
 * methods and null from the verify methods.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Data.Models.IAP;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace BelbeLor.Core.Data.Services
{
    public class PurchasesDataService : IPurchasesDataService
    {
        private readonly RestApiService appStoreRestApiService;
        private readonly RestApiService googlePlayRestApiService;

        public PurchasesDataService(IEnvironmentService environmentService, IAuthenticationService authenticationService, ICoreAppSettings appSettings)
        {
            appStoreRestApiService = new RestApiService("appstore", environmentService, authenticationService, appSettings);
            googlePlayRestApiService = new RestApiService("googleplay", environmentService, authenticationService, appSettings);
        }

        /// <summary>
        /// purchaseDate is sent as TransactionDate. The response body is not read; only whether it
        /// is non-null matters.
        /// </summary>
        public async Task<bool> AddApplePurchase(string productId, string transactionId, string receiptData, long purchaseDate, int subscriptionDays, string bundleId)
        {
            var purchase = new AddAppleInAppPurchase
            {
                ProductId = productId,
                ReceiptData = receiptData,
                TransactionDate = purchaseDate,
                SubscriptionDays = subscriptionDays,
                BundleId = bundleId,
                TransactionId = transactionId
            };
            var data = JsonConvert.SerializeObject(purchase);
            var result = await appStoreRestApiService.Post(data, "completed");

            if (result != null)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the raw response string of a GET on the refresh path without parsing it.
        /// </summary>
        public async Task<string> RefreshApple()
        {
            var result = await appStoreRestApiService.Get("refresh");

            return result;
        }

        /// <summary>
        /// productId is optional and is serialized as null when left out. The JSON response is
        /// deserialized into an AppleVerifiedResponse, and null is returned when the service gives
        /// no response.
        /// </summary>
        public async Task<AppleVerifiedResponse> VerifyApplePurchase(string signedData, string bundleId, string productId = null)
        {
            var payload = JsonConvert.SerializeObject(new AppleReceipt { BundleId = bundleId, SignedData = signedData, ProductId = productId });
            var result = await appStoreRestApiService.Post(payload, "verify");
            
            if (result != null)
                return JsonConvert.DeserializeObject<AppleVerifiedResponse>(result);

            return null;
        }

        /// <summary>
        /// A non-null response from the verify path of googleplay is deserialized into a
        /// GooglePlayVerifiedResponse; otherwise null is returned.
        /// </summary>
        public async Task<GooglePlayVerifiedResponse> VerifyGooglePlayPurchase(string signedData, string bundleId = null, string productId = null, string transactionId = null)
        {
            var payload = JsonConvert.SerializeObject(new GoogleReceipt { PackageName = bundleId, PurchaseToken = signedData, ProductId = productId });
            var result = await googlePlayRestApiService.Post(signedData, "verify");

            if (result != null)
                return JsonConvert.DeserializeObject<GooglePlayVerifiedResponse>(result);

            return null;
        }

        /// <summary>
        /// Sends the expiration date along with the purchase date. Success means any non-null
        /// response from the completed path.
        /// </summary>
        public async Task<bool> AddGooglePurchase(string id, string purchaseToken, long purchaseDate, long expirationDate, string packageName, string productId)
        {
            var purchase = new GoogleInAppPurchase
            {
                Id = id,
                PurchaseToken = purchaseToken,
                TransactionDate = purchaseDate,
                ExpirationDate = expirationDate,
                PackageName = packageName,
                ProductId = productId
            };

            var data = JsonConvert.SerializeObject(purchase);
            var result = await googlePlayRestApiService.Post(data, "completed");

            if (result != null)
                return true;

            return false;
        }

        /// <summary>
        /// Builds the same request as AddGooglePurchase but without ExpirationDate, which stays at
        /// the property's default, and posts it to the refresh path.
        /// </summary>
        public async Task<bool> RefreshGooglePurchase(string id, string purchaseToken, long purchaseDate, string packageName, string productId)
        {
            var purchase = new GoogleInAppPurchase
            {
                Id = id,
                PurchaseToken = purchaseToken,
                TransactionDate = purchaseDate,
                PackageName = packageName,
                ProductId = productId
            };

            var data = JsonConvert.SerializeObject(purchase);
            var result = await googlePlayRestApiService.Post(data, "refresh");

            if (result != null)
                return true;

            return false;
        }
    }
}
