/*
 * View model for a screen where the user accepts the current disclaimer, privacy policy and terms.
 * Each flag starts true only when the version the user has stored equals the version in the
 * current config. The acknowledge command saves the config versions and sends a tag and two
 * analytics events. It then reloads the user profile and finally awaits the Parameter callback, so
 * that callback must be set before the command runs.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Com.OneSignal;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Web;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Acknowledge
{
    public class AcknowledgePageViewModel : BaseViewModel, IPageViewModel<Func<Task>>
    {
        private readonly IUserAcknowledgementService userAcknowledgementService;

        private bool disclaimerAcknowledgement;

        private bool privacyAcknowledgement;

        private bool termsAcknowledgement;

        public AcknowledgePageViewModel(IEnvironmentService environmentService, IUserDataService userDataService, INavigationService navigationService, IUserAcknowledgementService userAcknowledgementService, IAppAnalyticsService appAnalyticsService, IAttributionService attributionService)
        {
            this.userAcknowledgementService = userAcknowledgementService;

            // Example: a config TermsVersion of 3 against a stored user version of 2 leaves this
            // flag false, so the user must tick it again.
            this.TermsAcknowledgement = environmentService.Config.TermsVersion == userDataService.CurrentUser.TermsVersion;
            this.PrivacyAcknowledgement = environmentService.Config.PrivacyVersion == userDataService.CurrentUser.PrivacyVersion;
            this.DisclaimerAcknowledgement = environmentService.Config.DisclaimerVersion == userDataService.CurrentUser.DisclaimerVersion;

            this.ViewPrivacyPolicyCommand = new Command(
                () =>
                {
                    // Opens the policy in the web view page, passing its address as that page's
                    // string parameter.
                    navigationService.Navigate<WebViewPageViewModel, string>("https://legal-pages.example/privacy-policy", true);
                });

            this.ViewTermsCommand = new Command(
                () =>
                {
                    navigationService.Navigate<WebViewPageViewModel, string>("https://legal-pages.example/terms", true);
                });

            this.AcknowledgeCommand = new Command(
                async () =>
                {
                    // The work goes through the base class helper with a progress message; what
                    // the true and null arguments do is decided by that helper.
                    await this.ExecuteAsync(
                        async () =>
                        {
                            // Saves the versions from config rather than the on-screen flags, so
                            // afterwards the stored versions match config.
                            await this.userAcknowledgementService.Acknowledge(
                                environmentService.Config.DisclaimerVersion,
                                environmentService.Config.PrivacyVersion,
                                environmentService.Config.TermsVersion);

                            OneSignal.Current.SendTag("acknowledge_disclaimer_privacy_terms", "1");
                            appAnalyticsService.LogEvent("acknowledge_disclaimer_privacy_terms");
                            attributionService.LogEvent("acknowledge_disclaimer_privacy_terms");

                            // Reloads the profile after the save, so the callback sees the user's
                            // updated versions.
                            await userDataService.LoadUserProfile(true);

                            // Invoked with no null check, so a missing Parameter throws here,
                            // after the acknowledgement has already been saved.
                            await this.Parameter.Invoke();
                        },
                        "Submitting acknowledgments...",
                        true,
                        null);
                });
        }

        public ICommand ViewPrivacyPolicyCommand { get; }

        public ICommand ViewTermsCommand { get; }

        public ICommand AcknowledgeCommand { get; }

        /// <summary>
        /// This is computed and has no backing field, so each flag setter below raises a change for
        /// it too, which keeps bindings current.
        /// </summary>
        public bool IsAllAcknowledged => this.TermsAcknowledgement && this.PrivacyAcknowledgement && this.DisclaimerAcknowledgement;

        public bool TermsAcknowledgement
        {
            get => this.termsAcknowledgement;

            set
            {
                // Skips notifications when the value is unchanged, for example when a binding
                // writes back the same value.
                if (value != this.termsAcknowledgement)
                {
                    this.termsAcknowledgement = value;
                    this.OnPropertyChanged(nameof(this.TermsAcknowledgement));
                    this.OnPropertyChanged(nameof(this.IsAllAcknowledged));
                }
            }
        }

        public bool PrivacyAcknowledgement
        {
            get => this.privacyAcknowledgement;

            set
            {
                if (value != this.privacyAcknowledgement)
                {
                    this.privacyAcknowledgement = value;
                    this.OnPropertyChanged(nameof(this.PrivacyAcknowledgement));
                    this.OnPropertyChanged(nameof(this.IsAllAcknowledged));
                }
            }
        }

        public bool DisclaimerAcknowledgement
        {
            get => this.disclaimerAcknowledgement;

            set
            {
                if (value != this.disclaimerAcknowledgement)
                {
                    this.disclaimerAcknowledgement = value;
                    this.OnPropertyChanged(nameof(this.DisclaimerAcknowledgement));
                    this.OnPropertyChanged(nameof(this.IsAllAcknowledged));
                }
            }
        }

        /// <summary>
        /// Callback supplied as the page parameter and awaited only after a successful
        /// acknowledgement.
        /// </summary>
        public Func<Task> Parameter { get; set; }
    }
}
