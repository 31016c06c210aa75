/*
 * Wires the app's services, view models and navigation into an Autofac container. Load registers
 * the AutoMapper configuration and mapper, the AppSettings singleton, the popup and audio plugin
 * objects, the domain and data services, and platform services fetched from Xamarin
 * DependencyService. It then calls RegisterPages and RegisterViewModels. AppSettings is
 * initialized synchronously when it is activated and is exposed under four interfaces. Components
 * marked SingleInstance are shared; the others are created anew on each resolve. RegisterPages
 * fills the navigation service's view-model-to-page map when that singleton is first activated,
 * while RegisterViewModels makes the view model types themselves resolvable.
 */
namespace MelriZo
{
    using AutoMapper;
    using Autofac;
    using MelriZo.Resx;
    using MelriZo.Services.Interfaces;
    using MelriZo.Services;
    using Rg.Plugins.Popup.Contracts;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    using BelbeLor.Core.Data.Interfaces;
    using BelbeLor.Core.Data.Services;
    using BelbeLor.Core.Interfaces;
    using BelbeLor.Core.Services;
    using BelbeLor.Core.UI.Interfaces;
    using BelbeLor.Core.UI.Services;
    using Plugin.Fingerprint.Abstractions;
    using BelbeLor.Core.Cryptography;
    using System;
    using Microsoft.AppCenter.Crashes;
    using Plugin.SimpleAudioPlayer;

    /// <summary>
    /// Autofac runs Load when this module is registered on a ContainerBuilder, so anything added
    /// here becomes resolvable from the built container.
    /// </summary>
    public class IocBelraToModule : Module
    {
        /// <summary>
        /// Registration order matters where two components expose the same service. For
        /// ILogoutHandler and ICachedDataService, the later registration (FileCryptoStorageService,
        /// SponsorCloudDataService) becomes the default for a single resolve, while IEnumerable of
        /// the interface yields every registration.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // Singleton preferred because it should only be registered once.
            builder.Register<MapperConfiguration>(ctx => new MapperConfiguration(x => x.AddProfile(new MappingProfile())))
                    .AutoActivate()
                    .SingleInstance()
                    .AsSelf();

            // Creates a new mapper.  TransientInstance preferred because it can be changed at any time during operations.
            builder.Register(ctx => ctx.Resolve<MapperConfiguration>().CreateMapper()).As<IMapper>();

            // Register services.
            builder.RegisterType<AppSettings>().As<IAppSettings>().As<ICryptographyConfig>().As<ICoreAppSettings>().As<ILogoutHandler>().
                SingleInstance().
                OnActivated(e => e.Instance.Initialize().GetAwaiter().GetResult());

            // Register IPopupNavigation for injection
            builder.RegisterInstance(PopupNavigation.Instance).As<IPopupNavigation>().ExternallyOwned();
            // CrossSimpleAudioPlayer.Current is read once, while the module loads. That one player
            // is handed out for every ISimpleAudioPlayer request, and the container never disposes
            // it.
            builder.RegisterInstance(CrossSimpleAudioPlayer.Current)
                   .As<ISimpleAudioPlayer>()
                   .ExternallyOwned();
            // One shared CategoriesService backs both interfaces, so whatever it caches is the
            // same object whether reached through ICachedDataService or ICategoriesService.
            builder.RegisterType<CategoriesService>().As<ICachedDataService>().
                As<ICategoriesService>().
                SingleInstance();
            builder.RegisterType<AudioHelpService>().As<IAudioHelpService>().
                SingleInstance();
            // These two have no lifetime call, so each resolve creates a new instance.
            builder.RegisterType<RecordsService>().As<IRecordsService>();
            builder.RegisterType<SecurityPasscodeService>().As<ISecurityPasscodeService>();
            RegisterPages(builder);
            RegisterViewModels(builder);
            builder.RegisterType<EnvironmentService>().As<IEnvironmentService>().SingleInstance();

            // The service is built by hand so the application name from AppResources can be passed
            // alongside the resolved services. No lifetime is set, so each dependency gets its own
            // BiometricService and the name is read again each time.
            builder.Register<BiometricService>(ctx =>
            {
                var appSettings = ctx.Resolve<IAppSettings>();
                var dialogService = ctx.Resolve<IDialogService>();
                var fingerprintService = ctx.Resolve<IFingerprint>();

                return new BiometricService(appSettings, dialogService, fingerprintService, AppResources.ApplicationName);

            }).As<IBiometricService>();

            // Any exception while resolving the config or building the service is reported to App
            // Center and passed on to the resolve.
            builder.Register<CryptographyService>(ctx =>
            {
                try
                {
                    // ICryptographyConfig resolves to the same AppSettings singleton registered
                    // above under IAppSettings.
                    var config = ctx.Resolve<ICryptographyConfig>();
                    return new CryptographyService(config);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    throw;
                }
            }).As<ICryptographyService>();
            builder.RegisterType<UserEncryptionKeysDataService>().
                As<IUserEncryptionKeysDataService>();
            builder.RegisterType<UserEncryptionKeysService>().
                As<IUserEncryptionKeysService>();
            builder.RegisterType<InAppPurchaseService>().As<IInAppPurchaseService>();
            builder.RegisterType<UserOnboardService>().As<IUserOnboardService>();
            builder.RegisterType<SponsorRegistrationService>().As<ISponsorRegistrationService>();
            builder.RegisterType<UserProfileDataService>().As<IUserProfileDataService>();

            // Device specific services
            var analyticsService = DependencyService.Get<IAppAnalyticsService>();
            // Each platform implementation is looked up in Xamarin DependencyService once, at load
            // time, so it must already be registered there. The object found is shared for the
            // container's life and is not disposed by it.
            builder.RegisterInstance(analyticsService).As<IAppAnalyticsService>().ExternallyOwned();

            var attributionService = DependencyService.Get<IAttributionService>();
            builder.RegisterInstance(attributionService).As<IAttributionService>().ExternallyOwned();

            var authenticationService = DependencyService.Get<IAuthenticationService>();
            builder.RegisterInstance(authenticationService).As<IAuthenticationService>().ExternallyOwned();

            // This is a second ILogoutHandler next to AppSettings. Each resolve of any of its
            // three interfaces creates a new FileCryptoStorageService.
            builder.RegisterType<FileCryptoStorageService>().As<ILogoutHandler>().As<IFileStorage>().As<ICryptoFileStorage>();
            builder.RegisterType<GeoLocatorService>().As<IGeoLocatorService>();
            builder.RegisterType<AppVersionService>().As<IAppVersionService>();
            // It is registered after CategoriesService, so a single ICachedDataService resolve
            // returns this service, while IEnumerable<ICachedDataService> yields both.
            builder.RegisterType<SponsorCloudDataService>().As<ISponsorCloudDataService>().
                As<ICachedDataService>().
                As<ICloudDataService<BelbeLor.Core.Data.Models.Sponsor>>();
            builder.RegisterType<UserAcknowledgementService>().As<IUserAcknowledgementService>();

            //Print Form Image service
            builder.RegisterType<PrintFormsService>().As<IPrintFormsService>().SingleInstance();
        }

        /// <summary>
        /// Registers all named Pages.  Assumes all views and viewModel have matching names and suffix.
        /// </summary>
        /// <param name="builder"></param>
        private static void RegisterPages(ContainerBuilder builder)
        {
            // The navigation map is filled in the OnActivated handler. Because the service is a
            // singleton, this runs once, on the first resolve of INavigationService. The pages
            // themselves are not registered with the container here.
            builder.RegisterType<NavigationService>().As<INavigationService>().SingleInstance().
                    OnActivated(e =>
                    {
                       
                        // MainPage is the only pair registered with clearStack set to true.
                        e.Instance.Register<UI.Main.MainPageViewModel, UI.Main.MainPage>(clearStack: true);
                        e.Instance.Register<UI.About.AboutPageViewModel, UI.About.AboutPage>();
                        // The three-type form carries a middle type between the view model and the
                        // page, such as Func<Task> here, or a string, options or model type on
                        // later lines.
                        e.Instance.Register<UI.Acknowledge.AcknowledgePageViewModel, Func<System.Threading.Tasks.Task>, UI.Acknowledge.AcknowledgePage>();
                        e.Instance.Register<UI.Registration.AppStore.AppStorePageViewModel, UI.Registration.AppStore.AppStorePage>();
                        e.Instance.Register<UI.Encryption.SetPhrase.SetPhrasePageViewModel, Func<System.Threading.Tasks.Task>, UI.Encryption.SetPhrase.SetPhrasePage>();
                        e.Instance.Register<UI.Encryption.SetRecovery.SetRecoveryPageViewModel, UI.Encryption.SetRecovery.SetRecoveryPageOptions, UI.Encryption.SetRecovery.SetRecoveryPage>();
                        e.Instance.Register<UI.Registration.Enter.EnterRegistrationCodePageViewModel, UI.Registration.Enter.EnterRegistrationCodePage>();
                        e.Instance.Register<UI.Registration.User.UserRegistrationPageViewModel, UI.Registration.User.UserRegistrationPage>();
                        e.Instance.Register<UI.Scan.CustomScanPageViewModel, Action<string>, UI.Scan.CustomScanPage>();
                        e.Instance.Register<UI.Settings.SettingsPageViewModel, UI.Settings.SettingsPage>();
                        e.Instance.Register<UI.InAppPurchase.InAppPurchasePageViewModel, UI.InAppPurchase.InAppPurchasePage>();
                        e.Instance.Register<UI.Sponsors.List.SponsorsListPageViewModel, UI.Sponsors.List.SponsorsListPage>();
                        e.Instance.Register<UI.Sponsors.Edit.EditSponsorPageViewModel, BelbeLor.Core.Data.Models.Sponsor, UI.Sponsors.Edit.EditSponsorPage>();
                        e.Instance.Register<UI.Sponsors.Find.FindSponsorPageViewModel, UI.Sponsors.Find.FindSponsorPage>();
                        e.Instance.Register<UI.List.ListPageViewModel, MelriZo.Models.Interfaces.ICategory,UI.List.ListPage>();
                        e.Instance.Register<UI.Tiles.TilesPageViewModel, MelriZo.Models.Interfaces.ICategory,UI.Tiles.TilesPage>();
                        e.Instance.Register<UI.Edit.EditPageViewModel, Models.Dtos.Record, UI.Edit.EditPage>();


                        e.Instance.Register<UI.PdfViewer.PdfViewerPageViewModel, UI.PdfViewer.PdfViewerOptions, UI.PdfViewer.PdfViewerPage>();
                        e.Instance.Register<UI.ImageViewer.ImageViewerPageViewModel, string, UI.ImageViewer.ImageViewerPage>();
                        e.Instance.Register<UI.Web.WebViewPageViewModel, string, UI.Web.WebViewPage>();

                        e.Instance.Register<UI.VideoViewer.VideoViewerPageViewModel, string, UI.VideoViewer.VideoViewerPage>();

                        e.Instance.Register<UI.Sponsors.View.ViewSponsorPageViewModel, BelbeLor.Core.Data.Models.Sponsor, UI.Sponsors.View.ViewSponsorPage>();
                        e.Instance.Register<UI.UserProfile.Onboard.UserProfileOnboardPageViewModel, UI.UserProfile.Onboard.UserProfileOnboardPage>();
                        e.Instance.Register<UI.UserProfile.Update.UserProfileUpdatePageViewModel, UI.UserProfile.Update.UserProfileUpdatePage>();
                        e.Instance.Register<UI.Encryption.Reset.ResetPasscodePageViewModel, UI.Encryption.Reset.ResetPasscodePage>();
                    });
        }


        /// <summary>
        /// Each view model is registered as its own type, with a new instance per resolve. The list
        /// includes SigninPageViewModel and ActionBarViewModel, which have no pairing in
        /// RegisterPages.
        /// </summary>
        private static void RegisterViewModels(ContainerBuilder builder)
        {
            builder.RegisterType<UI.Main.MainPageViewModel>();
            builder.RegisterType<UI.List.ListPageViewModel>();
            builder.RegisterType<UI.Edit.EditPageViewModel>();
            builder.RegisterType<UI.Tiles.TilesPageViewModel>();
            builder.RegisterType<UI.Signin.SigninPageViewModel>();
            builder.RegisterType<UI.ImageViewer.ImageViewerPageViewModel>();
            builder.RegisterType<UI.VideoViewer.VideoViewerPageViewModel>();
            builder.RegisterType<UI.About.AboutPageViewModel>();
            builder.RegisterType<UI.Settings.SettingsPageViewModel>();
            builder.RegisterType<UI.Sponsors.List.SponsorsListPageViewModel>();
            builder.RegisterType<UI.Sponsors.Find.FindSponsorPageViewModel>();
            builder.RegisterType<UI.Sponsors.Edit.EditSponsorPageViewModel>();
            builder.RegisterType<UI.Registration.User.UserRegistrationPageViewModel>();
            builder.RegisterType<UI.Scan.CustomScanPageViewModel>();
            builder.RegisterType<UI.Sponsors.View.ViewSponsorPageViewModel>();
            builder.RegisterType<UI.Registration.AppStore.AppStorePageViewModel>();
            builder.RegisterType<UI.Registration.Enter.EnterRegistrationCodePageViewModel>();
            builder.RegisterType<UI.Acknowledge.AcknowledgePageViewModel>();
            builder.RegisterType<UI.Web.WebViewPageViewModel>();
            builder.RegisterType<UI.ActionBar.ActionBarViewModel>();
            builder.RegisterType<UI.PdfViewer.PdfViewerPageViewModel>();
            builder.RegisterType<UI.InAppPurchase.InAppPurchasePageViewModel>();
            builder.RegisterType<UI.Encryption.SetPhrase.SetPhrasePageViewModel>();
            builder.RegisterType<UI.Encryption.SetRecovery.SetRecoveryPageViewModel>();

            builder.RegisterType<UI.UserProfile.Onboard.UserProfileOnboardPageViewModel>();
            builder.RegisterType<UI.UserProfile.Update.UserProfileUpdatePageViewModel>();
            builder.RegisterType<UI.Encryption.Reset.ResetPasscodePageViewModel>();
            builder.RegisterType<UI.Encryption.SetRecovery.SetRecoveryPageViewModel>();
        }
    }
}
