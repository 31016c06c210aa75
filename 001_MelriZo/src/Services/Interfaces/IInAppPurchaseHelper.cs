using Plugin.InAppBilling;

namespace MelriZo.Services.Interfaces
{
    /// <summary>
    /// Synchronous check of a single purchase returned by Plugin.InAppBilling.
    /// </summary>
    public interface IInAppPurchaseHelper
    {
        /// <summary>
        /// Determines whether [is purchase valid] [the specified purchase].
        /// </summary>
        /// <param name="purchase">The purchase.</param>
        /// <returns></returns>
        bool IsPurchaseValid(InAppBillingPurchase purchase);
    }
}
