/*
 * Runs sponsor registration. A scanned user id leads to reserving an app license for the current
 * user's registered sponsor under a random registration session id, and then to registering the
 * sponsor with that same session id. CaptureUserId opens the scan page, whose result feeds
 * ProcessUserIdRegistration, and AddPendingAppLicense makes the reservation. EndRegistration
 * clears the session id and the license flag so the next registration starts fresh. These calls
 * share the session id and the license flag as instance state.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Scan;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models.Users;
using BelbeLor.Core.UI.Interfaces;

namespace MelriZo.Services
{
    public class SponsorRegistrationService : ISponsorRegistrationService
    {
        private readonly IDialogService dialogService;
        private readonly IUserDataService userDataService;
        private readonly INavigationService navigationService;
        private readonly ISponsorCloudDataService sponsorCloudDataService;
        /// <summary>
        /// Null until first read; reading RegistrationSessionId then creates one.
        /// </summary>
        private string registrationSessionId;
        /// <summary>
        /// Set once the cloud reservation succeeds. While set, it stops further reservation calls
        /// until Shutdown clears it.
        /// </summary>
        private bool licenseCreated;

        public SponsorRegistrationService(
            IDialogService dialogService,
            IUserDataService userDataService,
            INavigationService navigationService,
            ISponsorCloudDataService sponsorCloudDataService)
        {
            this.dialogService = dialogService;
            this.userDataService = userDataService;
            this.navigationService = navigationService;
            this.sponsorCloudDataService = sponsorCloudDataService;
        }

        public string RegistrationSessionId
        {
            get => registrationSessionId ?? (registrationSessionId = GetNewRegistrationSessionId());
            private set => registrationSessionId = value;
        }

        private string GetNewRegistrationSessionId()
        {
            // A Guid's 16 bytes give 24 Base64 characters ending in ==. Removing /, + and = leaves
            // at most 22 letters and digits.
            return Regex.Replace(Convert.ToBase64String(Guid.NewGuid().ToByteArray()), "[/+=]", "");
        }

        public async Task CaptureUserId()
        {
            try
            {
                // The scanned text is passed to ProcessUserIdRegistration, which catches its own
                // errors. This catch only sees exceptions thrown while navigating.
                navigationService.Navigate<CustomScanPageViewModel, Action<string>>(
                    async scannedText =>
                    {
                        await ProcessUserIdRegistration(scannedText);
                    }, true);
            }
            catch (Exception ex)
            {
                await ScanException(ex);
            }
        }

        private async Task ScanException(Exception ex)
        {
            Crashes.TrackError(ex);
            await dialogService.ShowMessage(
                "An error has occurred trying to scan sponsor registration code. Please try again.", 
                " Registration Error");
        }

        public async Task<bool> AddPendingAppLicense()
        {
            // license session most not end until processing completes
            try
            {
                // A new session id is made on every call, even when a license already exists and
                // no cloud call follows.
                RegistrationSessionId = GetNewRegistrationSessionId();
                if (!licenseCreated)
                {
                    licenseCreated = await sponsorCloudDataService.AddAppLicense(userDataService.CurrentUser.RegisteredSponsor.Id, RegistrationSessionId);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(
                    "An error has occurred trying to reserve a license for user sponsor registration.",
                    "User Registration Error");
            }

            // This is also reached after a caught error, so a failure shows both dialogs before
            // returning false.
            if (!licenseCreated)
            {
                await dialogService.ShowMessage("An error has occurred preparing the user sponsor application license.",
                    "Application License Failure");
                
            }

            return licenseCreated;
        }

        private async Task BeginRegistration()
        {
            // The returned bool is dropped; ProcessUserIdRegistration reads LicenseCreated
            // instead.
            await AddPendingAppLicense();
        }

        public async Task EndRegistration()
        {
            try
            {
                // Clearing the id means the next read of RegistrationSessionId creates a new one.
                Shutdown();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(
                    "An error has occurred trying to close notification channel with server.\n\n" + ex.Message, "User Registration Error");
            }
        }

        public async Task ProcessUserIdRegistration(string userId)
        {
            try
            {
                await BeginRegistration();
                if (LicenseCreated)
                {
                    // The inner async lambda is unwrapped and awaited, so its dialog and message
                    // finish before this method returns, and a failed call reaches the catch.
                    await userDataService.RegisterSponsor(userId, userDataService.CurrentUser.RegisteredSponsor.Id,
                        RegistrationSessionId).ContinueWith(async result =>
                        {
                            // A null result, or one not marked Successful, shows the server's
                            // error text, or a fixed message when there is none. Success is
                            // broadcast with an empty string as the sender.
                            if (result.Result != null && result.Result.Successful)
                            {
                                MessagingCenter.Send(string.Empty, "registration-successful");
                            }
                            else
                            {
                                var error = result.Result?.ErrorMessage ?? "Unknown registration error occurred.";
                                await dialogService.ShowMessage(error, "Registration Error");
                            }
                        }).Unwrap();
                }
            }
            catch (Exception ex)
            {
                await ScanException(ex);
            }
        }

        public bool LicenseCreated => licenseCreated;

        private void Shutdown()
        {
            RegistrationSessionId = null;
            licenseCreated = false;
        }
    }
}
