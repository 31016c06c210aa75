/*
 * View model for a subscription purchase page. When the page appears it loads the store products
 * once and fills the monthly and yearly name, description and buy-button properties. The buy
 * commands record the chosen price, then start a purchase. Restore asks the service for an active
 * subscription. A successful purchase is finished by a MessagingCenter handler registered in the
 * constructor, which reads the price the command stored. One in-progress flag blocks a second
 * purchase or restore from starting while one is running.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MelriZo.Resx;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Main;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using BelbeLor.Core.UI.ViewModels;
using Com.OneSignal;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.UI.Interfaces;

namespace MelriZo.UI.InAppPurchase
{
    public class InAppPurchasePageViewModel : BaseViewModel, IPageViewModel, IPageEventsViewModel
    {
        /// <summary>
        /// Services used by the commands, the message handler and page loading.
        /// </summary>
        private readonly IInAppPurchaseService inAppPurchaseService;
        private readonly IUserDataService userDataService;
        private readonly INavigationService navigationService;
        private readonly IDialogService dialogService;
        private readonly IAppAnalyticsService appAnalyticsService;

        /// <summary>
        /// Backing fields for the bindable display properties, filled from the store products in
        /// PageAppearing.
        /// </summary>
        private string monthlySubscriptionName;
        private string monthlySubscriptionDescription;
        private string monthlySubscriptionBuyButtonText;
        private string yearlySubscriptionName;
        private string yearlySubscriptionDescription;
        private string yearlySubscriptionBuyButtonText;

        /// <summary>
        /// Set only after a product load finishes without throwing, so later appearances skip the
        /// store query; a failed load is tried again on the next appearance.
        /// </summary>
        private bool inAppPurchasesLoaded;
        /// <summary>
        /// Shared by SubscribeToItem and CheckForActiveSubscription: while it is true, either
        /// method returns at once, so only one purchase or restore runs at a time.
        /// </summary>
        private bool subscriptionEventInProgress;
        /// <summary>
        /// Written by a buy command just before the purchase starts and read by the completion
        /// handler as the af_revenue value; it is null if that product was not found during
        /// loading.
        /// </summary>
        private string selectedSubscriptionPrice;
        /// <summary>
        /// Localized price strings set in PageAppearing: the introductory price when the product
        /// has one, otherwise the regular price.
        /// </summary>
        private string monthlySubscriptionPrice;
        private string yearlySubscriptionPrice;

        /// <summary>
        /// attributionService is not stored in a field; only the completion handler below captures
        /// it.
        /// </summary>
        public InAppPurchasePageViewModel(IInAppPurchaseService inAppPurchaseService, IUserDataService userDataService, INavigationService navigationService, IDialogService dialogService, IAppAnalyticsService appAnalyticsService, IAttributionService attributionService)
        {
            this.inAppPurchaseService = inAppPurchaseService;
            this.userDataService = userDataService;
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.appAnalyticsService = appAnalyticsService;

            BackCommand = navigationService.BackCommand;

            MonthlySubscriptionCommand = new Command(async () =>
            {
                await ExecuteAsync(async () =>
                {
                    // The price is stored before the awaited purchase because the success work
                    // runs in the message handler, which needs the price of the plan the user
                    // picked.
                    selectedSubscriptionPrice = monthlySubscriptionPrice;
                    appAnalyticsService.LogEvent("in_app_purchase_subscribe_month");
                    await SubscribeToItem("belrato.1month");
                }, AppResources.InAppSubscription);
            });

            YearlySubscriptionCommand = new Command(async () =>
            {
                await ExecuteAsync(async () =>
                {
                    selectedSubscriptionPrice = yearlySubscriptionPrice;
                    appAnalyticsService.LogEvent("in_app_purchase_subscribe_yearly");
                    await SubscribeToItem("belrato.1year");
                }, AppResources.InAppSubscription);
            });

            RestoreCommand = new Command(async () =>
            {
                await ExecuteAsync(async () =>
                {
                    appAnalyticsService.LogEvent("in_app_purchase_subscription_start_restore");
                    // Any exception from the restore check reaches ExecuteAsync, because
                    // CheckForActiveSubscription has no catch.
                    await CheckForActiveSubscription();
                }, AppResources.InAppSubscriptionRefresh);
            });

            IsBusy = true;
            // The success handler is driven by the service's "in-app-purchase-completed" message,
            // not by the awaited SubscribeToItem call, so everything after a purchase happens
            // here; the subscription is never removed.
            MessagingCenter.Subscribe<IInAppPurchaseService>(this, "in-app-purchase-completed", async service =>
            {
                // The user must dismiss this dialog before the analytics events, the profile
                // reload and the navigation run.
                await dialogService.ShowMessage("Subscription has been successfully activated.", "Subscription");
                attributionService.LogEvent("af_subscribe", new System.Collections.Generic.Dictionary<string, string>(){
                    {"af_revenue", selectedSubscriptionPrice},
                    {"af_subscription_id", service.CurrentProductId}
                });
                appAnalyticsService.LogEvent("in_app_purchase_subscribe_complete", new System.Collections.Generic.Dictionary<string, string> {
                    {"Product", service.CurrentProductId }
                });

                // The profile is reloaded before navigating, so the main page is shown only after
                // the reload has finished.
                await this.userDataService.LoadUserProfile(true);
                // Tags the OneSignal device with the product id the service reports as current.
                OneSignal.Current.SendTag("subscription_id", service.CurrentProductId);
                this.navigationService.Navigate<MainPageViewModel>(true);
            });
        }

        /// <summary>
        /// Starts a purchase through the service and reports failures; success is handled only by
        /// the message handler. An ApplicationException shows its own message to the user. Any
        /// other exception is sent to App Center Crashes, and the user sees a generic purchase
        /// error.
        /// </summary>
        private async Task SubscribeToItem(string productId)
        {
            // A second tap while a purchase or restore is running does nothing and shows no
            // message.
            if (!subscriptionEventInProgress)
            {
                try
                {
                    subscriptionEventInProgress = true;
                    await inAppPurchaseService.SubscribeToItem(productId);
                }
                catch (ApplicationException ex)
                {
                    await dialogService.ShowMessage(ex.Message, AppResources.PurchaseErrorTitle);
                    return;
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    await dialogService.ShowMessage(AppResources.PurchaseError, AppResources.PurchaseErrorTitle);
                    return;
                }
                finally
                {
                    // Runs on success and on both error returns, so the guard is always cleared
                    // and the buttons work again.
                    subscriptionEventInProgress = false;
                }
            }
        }

        public ICommand MonthlySubscriptionCommand { get; }
        public ICommand YearlySubscriptionCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand RestoreCommand { get; }

        /// <summary>
        /// Like the display properties below, this raises PropertyChanged only when the value
        /// actually changes; assigning the same string or bool again notifies no one.
        /// </summary>
        public bool InAppPurchasesLoaded
        {
            get => inAppPurchasesLoaded;
            set
            {
                if (inAppPurchasesLoaded != value)
                {
                    inAppPurchasesLoaded = value;
                    OnPropertyChanged(nameof(InAppPurchasesLoaded));
                }
            }
        }

        public string MonthlySubscriptionName
        {
            get => monthlySubscriptionName;
            set
            {
                if (monthlySubscriptionName != value)
                {
                    monthlySubscriptionName = value;
                    OnPropertyChanged(nameof(MonthlySubscriptionName));
                }
            }
        }

        public string MonthlySubscriptionDescription
        {
            get => monthlySubscriptionDescription;
            set
            {
                if (monthlySubscriptionDescription != value)
                {
                    monthlySubscriptionDescription = value;
                    OnPropertyChanged(nameof(MonthlySubscriptionDescription));
                }
            }
        }

        public string MonthlySubscriptionBuyButtonText
        {
            get => monthlySubscriptionBuyButtonText;
            set
            {
                if (monthlySubscriptionBuyButtonText != value)
                {
                    monthlySubscriptionBuyButtonText = value;
                    OnPropertyChanged(nameof(MonthlySubscriptionBuyButtonText));
                }
            }
        }

        public string YearlySubscriptionName
        {
            get => yearlySubscriptionName;
            set
            {
                if (yearlySubscriptionName != value)
                {
                    yearlySubscriptionName = value;
                    OnPropertyChanged(nameof(YearlySubscriptionName));
                }
            }
        }

        public string YearlySubscriptionDescription
        {
            get => yearlySubscriptionDescription;
            set
            {
                if (yearlySubscriptionDescription != value)
                {
                    yearlySubscriptionDescription = value;
                    OnPropertyChanged(nameof(YearlySubscriptionDescription));
                }
            }
        }

        public string YearlySubscriptionBuyButtonText
        {
            get => yearlySubscriptionBuyButtonText;
            set
            {
                if (yearlySubscriptionBuyButtonText != value)
                {
                    yearlySubscriptionBuyButtonText = value;
                    OnPropertyChanged(nameof(YearlySubscriptionBuyButtonText));
                }
            }
        }

        /// <summary>
        /// Asks the service for the active product id, and on a recognised product reloads the
        /// profile and opens the main page. Otherwise it tells the user nothing was found.
        /// Exceptions are not caught here, but the finally block still clears the guard first.
        /// </summary>
        private async Task CheckForActiveSubscription()
        {
            if (!subscriptionEventInProgress)
            {
                try
                {
                    subscriptionEventInProgress = true;
                    // The argument is true for a trial user or one with zero or fewer days
                    // remaining. For example, 0 days gives true, and 5 days on a non-trial account
                    // gives false. With no current user both null-conditional checks are false.
                    string activeProductId = await inAppPurchaseService.IsSubscriptionActive(userDataService.CurrentUser?.IsTrial == true || userDataService.CurrentUser?.SubscriptionDaysRemaining <= 0);

                    // The id is trimmed before the comparison, so surrounding whitespace is
                    // ignored. An empty id, or any id other than the two subscription products,
                    // falls through to the "not found" dialog.
                    if (!string.IsNullOrEmpty(activeProductId) && (activeProductId.Trim().Equals("belrato.1year") || activeProductId.Trim().Equals("belrato.1month")))
                    {
                        await dialogService.ShowMessage("A subscription was found, and updating expiration based on subscription.", "Subscription");
                        appAnalyticsService.LogEvent("in_app_purchase_subscribe_refresh", new System.Collections.Generic.Dictionary<string, string> {
                            {"Product", activeProductId }
                        });
                        await userDataService.LoadUserProfile(true);
                        navigationService.Navigate<MainPageViewModel>(true);
                    }
                    else
                    {
                        await dialogService.ShowMessage("No subscription found associated with your account.", "Subscription not found");
                    }
                }
                finally
                {
                    subscriptionEventInProgress = false;
                }
            }
        }

        /// <summary>
        /// Loads product details into the bindable properties the first time the page appears.
        /// </summary>
        public async Task PageAppearing()
        {
            await ExecuteAsync(async () =>
            {
                if (!InAppPurchasesLoaded)
                {
                    var inAppPurchaseProducts = await inAppPurchaseService.GetAvailableProducts();
                    // Materialised once so the two lookups below do not enumerate the service's
                    // result twice.
                    var products = inAppPurchaseProducts as Plugin.InAppBilling.InAppBillingProduct[] ?? inAppPurchaseProducts.ToArray();
                    // SingleOrDefault returns null when the id is absent and throws if two
                    // products share it. A missing product leaves its properties and price unset.
                    var monthlySubProduct = products
                        .SingleOrDefault(p => p.ProductId == "belrato.1month");

                    if (monthlySubProduct != null)
                    {
                        MonthlySubscriptionName = monthlySubProduct.Name;
                        MonthlySubscriptionDescription = monthlySubProduct.Description;
                        // For example, an introductory price of "$0.99" with a regular price of
                        // "$4.99" gives the button text "Buy $0.99", and that same string is
                        // logged as revenue.
                        monthlySubscriptionPrice = monthlySubProduct.HasIntroductoryPrice ? monthlySubProduct.LocalizedIntroductoryPrice : monthlySubProduct.LocalizedPrice;
                        MonthlySubscriptionBuyButtonText = "Buy " + monthlySubscriptionPrice;
                    }

                    var yearlySubProduct = products
                        .SingleOrDefault(p => p.ProductId == "belrato.1year");

                    if (yearlySubProduct != null)
                    {
                        YearlySubscriptionName = yearlySubProduct.Name;
                        YearlySubscriptionDescription = yearlySubProduct.Description;
                        yearlySubscriptionPrice = yearlySubProduct.HasIntroductoryPrice ? yearlySubProduct.LocalizedIntroductoryPrice : yearlySubProduct.LocalizedPrice;
                        YearlySubscriptionBuyButtonText = "Buy " + yearlySubscriptionPrice;
                    }

                    // Logged once per successful load, not on every appearance.
                    appAnalyticsService.LogEvent("in_app_purchase_view");

                    InAppPurchasesLoaded = true;
                }
            }, AppResources.LoadingInAppPurchaseMessage);
        }

        /// <summary>
        /// Nothing needs undoing when the page disappears; the method only completes.
        /// </summary>
        public async Task PageDisappearing()
        {
            await Task.CompletedTask;
        }
    }
}
