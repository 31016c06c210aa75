/*
 * Starts the Xamarin.Forms application and manages its sleep and resume cycle. The constructor
 * loads phone or tablet styles, applies the device culture, shows the sign-in page and registers
 * for push notifications. On sleep it records the time and suspends cloud sync in the background.
 * On resume, after ten minutes or more away, it clears every cached data service; for a signed-in
 * user it also reloads the profile and restarts sync if it was suspended. Services come from the
 * shared container through short lifetime scopes.
 */
using Autofac;
using Autofac.Core;
using MelriZo.Resx;
using MelriZo.Styles;
using MelriZo.UI;
using MelriZo.UI.Signin;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Syncfusion.Licensing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Resources;
using BelbeLor.Core.UI.Controls;
using Com.OneSignal;
using Com.OneSignal.Abstractions;

[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
namespace MelriZo
{
    public partial class App : Application
    {
        #region Constructors
        public App()
        {
            VersionTracking.Track();
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            Device.SetFlags(new[] { "Shapes_Experimental" });
            // LoadStyles merges into AppResourceDictionary, so it runs after InitializeComponent
            // has loaded this class's XAML.
            InitializeComponent();
            LoadStyles();
            InitializeCulture();
            // OnInitialized later sets this page's background color, so MainPage must already be
            // assigned.
            MainPage = new SigninPage();

            // OneSignal Push Notifications
            string appId = "YOUR_ONESIGNAL_APP_ID";
            // Turns off the iOS permission auto-prompt and in-app URL launching, and shows
            // notifications that arrive while the app is in the foreground.
            OneSignal.Current.StartInit(appId)
            .Settings(new Dictionary<string, bool>() {
            { IOSSettings.kOSSettingsKeyAutoPrompt, false },
            { IOSSettings.kOSSettingsKeyInAppLaunchURL, false } })
            .InFocusDisplaying(OSInFocusDisplayOption.Notification).EndInit();
            OneSignal.Current.RegisterForPushNotifications();
        }
        #endregion // Constructors

        #region Methods
        void LoadStyles()
        {
            // The idiom is read once at startup, so only one of the two style sets is ever merged.
            if (IsPhone())
            {
                AppResourceDictionary.MergedDictionaries.Add(PhoneStyles.SharedInstance);
            }
            else
            {
                AppResourceDictionary.MergedDictionaries.Add(TabletStyles.SharedInstance);
            }
        }

        public static bool IsPhone()
        {
            return DeviceInfo.Idiom == DeviceIdiom.Phone;
        }

        void InitializeCulture()
        {
            // Other platforms keep the default resource culture.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                CultureInfo culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();

                AppResources.Culture = culture;
                CoreResources.Culture = culture;
                DependencyService.Get<ILocalize>().SetLocale(culture);
            }
        }

        public event EventHandler Initialized;
        public void OnInitialized()
        {
            // The null check skips raising the event when nothing has subscribed.
            if (Initialized != null)
            {
                Initialized(this, EventArgs.Empty);
            }

            MainPage.BackgroundColor = Color.White;
        }
        #endregion // Methods

        #region Override Methods
        /// <summary>
        /// Defaults to DateTime.MinValue, so a resume with no earlier sleep sees a huge gap and
        /// clears the caches.
        /// </summary>
        private DateTime sleepDateTime = new DateTime();
        protected override void OnSleep()
        {
            // A missing sync-service registration is ignored silently, other errors go to crash
            // tracking, and the sleep time is recorded either way.
            try
            {
                using (var scope = AppIocSetup.Container.BeginLifetimeScope())
                {
                    var cloudSyncService = scope.Resolve<ICloudSyncService>();
                    if (cloudSyncService != null)
                    {
                        // Suspend runs on a background task so OnSleep returns without waiting for
                        // it.
                        Task.Run(async () =>
                        {
                            await cloudSyncService.Suspend();
                        });
                    }
                }
            }
            catch (DependencyResolutionException) { }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                sleepDateTime = DateTime.Now;
            }
        }

        protected override void OnResume()
        {
            try
            {
                // For example, sleeping at 10:00 and resuming at 10:09 gives 9 minutes and keeps
                // the caches, while resuming at 10:10 gives 10 and clears them.
                if (DateTime.Now.Subtract(sleepDateTime).TotalMinutes >= 10)
                {
                    // This clearing task is not awaited, so it can run at the same time as the
                    // profile reload below.
                    Task.Run(async () =>
                    {
                        await using (var clearScope = AppIocSetup.Container.BeginLifetimeScope())
                        {
                            // Resolving IEnumerable returns every registered cache service, or an
                            // empty sequence if none is registered.
                            var cacheServices = clearScope.Resolve<IEnumerable<ICachedDataService>>();
                            foreach (var cacheService in cacheServices)
                            {
                                await cacheService.ClearCache();
                            }
                        }
                    });
                }

                using (var scope = AppIocSetup.Container.BeginLifetimeScope())
                {
                    var userService = scope.Resolve<IUserDataService>();
                    var cloudSyncService = scope.Resolve<ICloudSyncService>();

                    // Profile reload and sync restart happen only when a user is signed in.
                    if (userService.CurrentUser != null)
                    {
                        Task.Run(async () =>
                        {
                            await userService.LoadUserProfile(false);
                            if (cloudSyncService.IsSuspended)
                            {
                                await cloudSyncService.Start(true);
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion // Override Methods
    }
}
