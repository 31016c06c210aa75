using Plugin.InAppBilling;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface IInAppPurchaseService
    {
        /// <summary>
        /// Subscribes to item.
        /// </summary>
        /// <param name="productId">The product identifier.</param>
        /// <returns></returns>
        Task<bool> SubscribeToItem(string productId);

        /// <summary>
        /// Gets the available products.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<InAppBillingProduct>> GetAvailableProducts();

        /// <summary>
        /// Determines whether [is subscription active] [the specified process if active].
        /// </summary>
        /// <param name="processIfActive">if set to <c>true</c> [process if active].</param>
        /// <returns></returns>
        Task<string> IsSubscriptionActive(bool processIfActive);

        /// <summary>
        /// Gets the current product identifier.
        /// </summary>
        /// <value>
        /// The current product identifier.
        /// </value>
        string CurrentProductId { get; }
    }
}
