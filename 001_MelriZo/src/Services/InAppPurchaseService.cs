/*
 * Wraps the billing plugin for two subscription products and records purchases with a backend data
 * service. ConnectToBilling opens the connection lazily and tracks it in the connected flag.
 * GetAvailableProducts, IsSubscriptionActive and SubscribeToItem close it again in finally blocks,
 * while GetActiveSubscriptions leaves it open for its caller. SubscribeToItem registers this
 * object as the purchase verifier, so VerifyPurchase stores a store-specific verification result
 * that ProcessPurchase then reads. Most errors are logged to crash reporting and rethrown as
 * ApplicationException with a localized message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models.IAP;
using MelriZo.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using DeviceType = Xamarin.Essentials.DeviceType;

namespace MelriZo.Services
{
    public class InAppPurchaseService : Interfaces.IInAppPurchaseService, IInAppBillingVerifyPurchase
    {
        private readonly IPurchasesDataService purchasesDataService;

        /// <summary>
        /// Written by VerifyPurchase and read by ProcessPurchase; SubscribeToItem clears both
        /// before each purchase so an earlier attempt's result is not reused.
        /// </summary>
        private AppleVerifiedResponse currentAppleVerifiedResponse;
        private GooglePlayVerifiedResponse currentGoogleVerifiedResponse;
        private bool connected;

        public string CurrentProductId { get; private set; }

        private readonly IInAppBilling currentAppBilling;

        public InAppPurchaseService(IPurchasesDataService purchasesDataService)
        {
            this.purchasesDataService = purchasesDataService;
            currentAppBilling = CrossInAppBilling.Current;
        }

        /// <summary>
        /// Calls ConnectAsync only when not already connected; a failed connect leaves the flag
        /// false, so the next call tries again.
        /// </summary>
        private async Task<bool> ConnectToBilling()
        {
            if (!connected)
            {
                connected = await currentAppBilling.ConnectAsync(true);
            }
            return connected;
        }

        private async Task DisconnectFromBilling()
        {
            if (currentAppBilling != null && connected)
            {
                await currentAppBilling.DisconnectAsync();
                connected = false;
            }
        }

        /// <summary>
        /// Must run after verification, because it forwards the stored verification results.
        /// Transaction times are sent as Unix milliseconds; one second after the epoch becomes
        /// 1000.
        /// </summary>
        private async Task ProcessPurchase(string productId, InAppBillingPurchase purchase)
        {
            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
            {
                await purchasesDataService.AddApplePurchase(purchase.ProductId, purchase.Id, currentAppleVerifiedResponse.ReceiptData, ((DateTimeOffset)purchase.TransactionDateUtc).ToUnixTimeMilliseconds(), GetSubscriptionDays(productId), Xamarin.Essentials.AppInfo.PackageName);
            }

            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
            {
                // The purchase is acknowledged with the store before it is recorded, and the token
                // and expiration date come from the server verification rather than from the
                // plugin's purchase.
                if (await ConnectToBilling())
                {
                    await CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                }

                await purchasesDataService.AddGooglePurchase(purchase.Id, currentGoogleVerifiedResponse.PurchaseToken, ((DateTimeOffset)purchase.TransactionDateUtc).ToUnixTimeMilliseconds(), currentGoogleVerifiedResponse.ExpirationDate, Xamarin.Essentials.AppInfo.PackageName, purchase.ProductId);
            }
        }

        /// <summary>
        /// Android-only counterpart of ProcessPurchase for an existing subscription: it
        /// acknowledges the purchase and re-sends its token and time to the backend, and on iOS it
        /// does nothing.
        /// </summary>
        private async Task RefreshPurchase(InAppBillingPurchase purchase)
        {
            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
            {
                if (await ConnectToBilling())
                {
                    await CrossInAppBilling.Current.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                }
                
                await purchasesDataService.RefreshGooglePurchase(purchase.Id, purchase.PurchaseToken, ((DateTimeOffset)purchase.TransactionDateUtc).ToUnixTimeMilliseconds(), Xamarin.Essentials.AppInfo.PackageName, purchase.ProductId);
            }
        }

        public async Task<IEnumerable<InAppBillingProduct>> GetAvailableProducts()
        {
            var items = new List<InAppBillingProduct>();

            try
            {
                // These ids must match the filter in GetActiveSubscriptions and the cases in
                // GetSubscriptionDays.
                var productIds = new[]
                {
                   "belrato.1month",
                   "belrato.1year"
                };

                if (await ConnectToBilling())
                {
                    var inAppBillingProductsResult = await currentAppBilling.GetProductInfoAsync(ItemType.Subscription, productIds);
                    items.AddRange(inAppBillingProductsResult);
                }
            }
            catch (InAppBillingPurchaseException ex)
            {
                Crashes.TrackError(ex);
                throw new ApplicationException($"{AppResources.PurchaseError} \n{ex.PurchaseError}");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                throw new ApplicationException(AppResources.PurchaseError);
            }
            finally
            {
                await DisconnectFromBilling();
            }

            return items;
        }

        /// <summary>
        /// Returns the active product id, or null on an emulator, without billing support, or when
        /// nothing is found. On iOS the answer comes from the backend refresh. On Android the first
        /// purchased subscription is refreshed and its id returned only when processIfActive is
        /// true, so passing false yields null there.
        /// </summary>
        public async Task<string> IsSubscriptionActive(bool processIfActive)
        {
            if (DeviceInfo.DeviceType == DeviceType.Virtual || !CrossInAppBilling.IsSupported)
            {
                return null;
            }

            try
            {
                if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
                {
                    return await purchasesDataService.RefreshApple();
                }
                else
                {
                    if (await ConnectToBilling())
                    {

                        if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
                        {
                            var activeSubscriptions = await this.GetActiveSubscriptions();
                            // Materializes the query once so Any and FirstOrDefault do not
                            // enumerate it twice.
                            var enumerable = activeSubscriptions as InAppBillingPurchase[] ?? activeSubscriptions.ToArray();
                            if (enumerable.Any(p => p.State == PurchaseState.Purchased) && processIfActive)
                            {
                                var subscriptionToItemOnline =
                                    enumerable.FirstOrDefault(p => p.State == PurchaseState.Purchased);
                                if (subscriptionToItemOnline != null)
                                {
                                    await RefreshPurchase(subscriptionToItemOnline);
                                    return subscriptionToItemOnline.ProductId;
                                }
                            }
                        }

                        return null;
                    }
                }
            }
            catch (InAppBillingPurchaseException ex)
            {
                // Plugin purchase errors are logged and swallowed, so the method falls through to
                // return null.
                Crashes.TrackError(ex);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                throw new ApplicationException(AppResources.PurchaseError);
            }
            finally
            {
                await DisconnectFromBilling();
            }

            return null;
        }

        public async Task<IEnumerable<InAppBillingPurchase>> GetActiveSubscriptions()
        {
            // Short-circuiting means a connection is attempted only on supported physical devices.
            var subscriptions = CrossInAppBilling.IsSupported
                   && DeviceInfo.DeviceType != DeviceType.Virtual
                   && await ConnectToBilling();

            if (subscriptions)
            {
                var currentPrSubscriptions = await currentAppBilling.GetPurchasesAsync(ItemType.Subscription);
                return currentPrSubscriptions.Where(p => p.ProductId == "belrato.1month" || p.ProductId == "belrato.1year");
            }

            return new List<InAppBillingPurchase>();
        }

        /// <summary>
        /// Returns false without throwing when billing is unsupported, the connection fails, or the
        /// purchase is null or not Purchased or Restored. Any exception, including one from
        /// ProcessPurchase, is rethrown as ApplicationException.
        /// </summary>
        public async Task<bool> SubscribeToItem(string productId)
        {
            bool result = false;

            if (CrossInAppBilling.IsSupported)
            {
                // try to connect to billing
                if (await ConnectToBilling())
                {
                    currentAppleVerifiedResponse = null;
                    currentGoogleVerifiedResponse = null;

                    try
                    {
                        var purchase = await currentAppBilling.PurchaseAsync(productId, ItemType.Subscription, this);
                        // possibility that a null came through.
                        if (purchase != null && (purchase.State == PurchaseState.Purchased || purchase.State == PurchaseState.Restored))
                        {
                            await ProcessPurchase(productId, purchase);

                            CurrentProductId = productId;

                            // Subscribers must use the interface type as sender and this exact
                            // message name.
                            MessagingCenter.Send<Interfaces.IInAppPurchaseService>(this, "in-app-purchase-completed");

                            result = true;
                        }
                    }
                    catch (InAppBillingPurchaseException ex)
                    {
                        Crashes.TrackError(ex);
                        throw new ApplicationException($"{AppResources.PurchaseError} \n{ex.PurchaseError}");
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        throw new ApplicationException(AppResources.PurchaseError);
                    }
                    finally
                    {
                        await DisconnectFromBilling();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Days are counted from today's date, not the transaction date. For example, 1month in a
        /// 28-day February gives 28, 1year in a leap year gives 366, lifetime gives 36500, and an
        /// unknown id gives 0.
        /// </summary>
        private int GetSubscriptionDays(string productId)
        {
            switch (productId)
            {
                case "belrato.lifetime":
                    return 365 * 100;
                case "belrato.1month":
                    return DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
                case "belrato.1year":
                   if (DateTime.IsLeapYear(DateTime.Now.Year)) return 366; else return 365;
            }
            return 0;
        }

        /// <summary>
        /// The backend checks the signed data for the current platform and the response is kept for
        /// ProcessPurchase. The method returns true when a response came back, and false on
        /// platforms other than iOS and Android.
        /// </summary>
        public async Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            var purchased = false;

            // check the platform
            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
            {
                currentAppleVerifiedResponse = await purchasesDataService.VerifyApplePurchase(signedData, Xamarin.Essentials.AppInfo.PackageName, productId);

                if (currentAppleVerifiedResponse != null)
                {
                    // The receipt is attached because ProcessPurchase forwards it to
                    // AddApplePurchase.
                    currentAppleVerifiedResponse.ReceiptData = signedData;
                }

                purchased = currentAppleVerifiedResponse != null;
            }

            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
            {
                currentGoogleVerifiedResponse = await purchasesDataService.VerifyGooglePlayPurchase(signedData, Xamarin.Essentials.AppInfo.PackageName, productId, transactionId);

                purchased = currentGoogleVerifiedResponse != null;
            }

            return purchased;
        }
    }
}
