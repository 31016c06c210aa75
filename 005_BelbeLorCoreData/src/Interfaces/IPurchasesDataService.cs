/*
 * Records and verifies in-app store purchases for Apple and Google Play. The Add methods submit a
 * purchase's ids, tokens or receipt data with long dates and return success. The Verify methods
 * take signed data plus optional bundle, product and transaction ids and return a parsed
 * verification. RefreshApple takes no arguments and returns a string, while RefreshGooglePurchase
 * takes the purchase details again without an expiration date.
 */
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models.IAP;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface IPurchasesDataService
    {
        Task<bool> AddApplePurchase(
            string productId,
            string transactionId,
            string receiptData,
            long purchaseDate,
            int subscriptionDays,
            string bundleId);

        Task<string> RefreshApple();

        Task<bool> AddGooglePurchase(
            string id,
            string purchaseToken,
            long purchaseDate,
            long expirationDate,
            string packageName,
            string productId);

        Task<AppleVerifiedResponse> VerifyApplePurchase(string signedData, string bundleId = null, string productId = null);

        Task<GooglePlayVerifiedResponse> VerifyGooglePlayPurchase(string signedData, string bundleId = null, string productId = null, string transactionId = null);

        Task<bool> RefreshGooglePurchase(
            string id,
            string purchaseToken,
            long purchaseDate,
            string packageName,
            string productId);
    }
}
