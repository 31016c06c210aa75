/*
 * Backs a settings screen whose toggles mostly read and write straight through to the shared app
 * settings store, logging an analytics event before each stored change, so the store rather than
 * this view model holds their state. Only two flags, biometric support and pro-settings
 * visibility, are kept in local fields, and LoadPage fills them once from the fingerprint plugin,
 * the device type and the current user's sponsor. The constructor wires the navigation commands.
 * The first load also starts the page's audio help, and PageDisappearing stops it.
 */
using MelriZo.Services;
using MelriZo.Services.Interfaces;
using Plugin.Fingerprint.Abstractions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Settings
{
    public class SettingsPageViewModel : BaseDataPageViewModel, IPageViewModel
    {
        #region Constructor

        public SettingsPageViewModel(INavigationService navigationService, IAppSettings appSettings, IFingerprint fingerprintService, IDialogService dialogService, IAudioHelpService audioHelpService, IUserDataService userDataService, IAppAnalyticsService appAnalyticsService)
            : base(dialogService)
        {
            this.appSettings = appSettings;
            this.fingerprintService = fingerprintService;
            this.audioHelpService = audioHelpService;
            this.userDataService = userDataService;
            this.appAnalyticsService = appAnalyticsService;

            // Back reuses the navigation service's existing HomeCommand instance instead of
            // building a command of its own.
            BackCommand = navigationService.HomeCommand;
            AboutCommand = new Command(() => navigationService.Navigate<MelriZo.UI.About.AboutPageViewModel>(animate: true));
        }

        #endregion

        #region ViewModel Commands

        public ICommand BackCommand { get; }
        public ICommand AboutCommand { get; }

        #endregion

        #region View Bindings

        /// <summary>
        /// The choices come from a list held on SecurityPasscodeService, while the chosen value
        /// itself lives in the app settings.
        /// </summary>
        public System.Collections.Generic.List<string> ListOptions => SecurityPasscodeService.SecurityPasscodePromptFrequencyOptions;
        public string SecurityPasscodePrompt
        {
            get => appSettings.SecurityPasscodePromptFrequency;
            // Unlike the toggles, this setter has no equality check, so every assignment logs an
            // event and raises PropertyChanged even when the value is unchanged. The value is
            // logged as the raw string.
            set
            {
                appAnalyticsService.LogEvent("security_passcode_prompt_frequency", "Frequency", value);
                appSettings.SecurityPasscodePromptFrequency = value;
                OnPropertyChanged();
            }
        }

        private bool biometricSupported = false;
        public bool BiometricSupported
        {
            get => biometricSupported;
            set
            {
                // Skipping equal values keeps LoadPage from raising a notification when the
                // computed flag matches the current one.
                if (!value.Equals(biometricSupported))
                {
                    biometricSupported = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool enableProSettings = false;
        public bool EnableProSettings
        {
            get => enableProSettings;
            set
            {
                if (!value.Equals(enableProSettings))
                {
                    enableProSettings = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool EnableDetailedFinancials
        {
            get => appSettings.EnableDetailedFinancials;
            set
            {
                // Comparing against the stored value means setting the same value again logs
                // nothing and writes nothing. The event is logged before the store is written, and
                // the other toggles below follow the same order.
                if (!value.Equals(appSettings.EnableDetailedFinancials))
                {
                    appAnalyticsService.LogEvent("enable_detailed_financials", "Enabled", value.ToString());
                    appSettings.EnableDetailedFinancials = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool EnableAttorneyProForms
        {
            get => appSettings.EnableAttorneyProForms;
            set
            {
                if (!value.Equals(appSettings.EnableAttorneyProForms))
                {
                    appAnalyticsService.LogEvent("enable_attorney_pro_forms", "Enabled", value.ToString());
                    appSettings.EnableAttorneyProForms = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool EnableInsuranceProForms
        {
            get => appSettings.EnableInsuranceProForms;
            set
            {
                if (!value.Equals(appSettings.EnableInsuranceProForms))
                {
                    appAnalyticsService.LogEvent("enable_insurance_pro_forms", "Enabled", value.ToString());
                    appSettings.EnableInsuranceProForms = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool EnableBiometricAuthentication
        {
            get => appSettings.EnableBiometricAuthentication;
            set
            {
                if (!value.Equals(appSettings.EnableBiometricAuthentication))
                {
                    appAnalyticsService.LogEvent("enable_biometric", "Enabled", value.ToString());
                    appSettings.EnableBiometricAuthentication = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool EnableAudioHelp
        {
            get => appSettings.EnableAudioHelp;
            set
            {
                if (!value.Equals(appSettings.EnableAudioHelp))
                {
                    appAnalyticsService.LogEvent("enable_audio_help", "Enabled", value.ToString());
                    appSettings.EnableAudioHelp = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool EnableAttachmentsOnWifi
        {
            get => appSettings.EnableAttachmentsOnWifi;
            set
            {
                if (!value.Equals(appSettings.EnableAttachmentsOnWifi))
                {
                    appAnalyticsService.LogEvent("enable_attachments_on_wifi", "Enabled", value.ToString());
                    appSettings.EnableAttachmentsOnWifi = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region Private Fields

        private readonly IAppSettings appSettings;
        private readonly IFingerprint fingerprintService;
        private readonly IAudioHelpService audioHelpService;
        private readonly IUserDataService userDataService;
        private readonly IAppAnalyticsService appAnalyticsService;
        /// <summary>
        /// Guards LoadPage so the availability check, audio autoplay and sponsor lookup run only
        /// once per view model instance.
        /// </summary>
        private bool alreadyLoaded = false;
        #endregion

        #region Event/Method Handlers

        protected async override Task LoadPage()
        {
            if (!alreadyLoaded)
            {
                // The flag is set before the await, so a second LoadPage call made while the
                // availability check is pending returns at once instead of repeating the work.
                alreadyLoaded = true;

                FingerprintAvailability result = await fingerprintService.GetAvailabilityAsync(true);
                // Both conditions must hold. For example, a device that reports Available but is
                // not a physical device still gets false.
                BiometricSupported = result == FingerprintAvailability.Available && DeviceInfo.DeviceType == DeviceType.Physical;

                // This runs only on the first load, while the Stop in PageDisappearing runs on
                // every disappearance, so audio help does not replay when the page is shown again.
                audioHelpService.AutoPlayPage("Settings");

                // The null-conditional makes a missing current user count as no sponsor: null !=
                // null is false, so the pro settings stay disabled.
                EnableProSettings = userDataService.CurrentUser?.RegisteredSponsor != null;
            }
        }

        public override Task PageDisappearing()
        {
            // Audio is stopped before the base handler runs.
            audioHelpService.Stop();
            return base.PageDisappearing();
        }

        #endregion
    }
}
