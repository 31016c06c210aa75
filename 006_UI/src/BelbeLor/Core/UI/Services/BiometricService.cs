/*
 * Wraps the fingerprint plugin to give biometric sign-in in two steps: a one-time opt-in question
 * and the actual authentication challenge. Both steps go ahead only on a physical device whose
 * biometrics report Available. They share two app settings flags, EnableBiometricAuthentication
 * and HaveAskedBiometricAuthentication, which the question writes and the challenge reads.
 * AskUserToUseBiometric is therefore expected to run before Authenticate: until the user has
 * answered Yes, Authenticate shows nothing and returns null. The wording of both texts differs on
 * iOS, where Face ID/Touch ID is named.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.Interfaces;

namespace BelbeLor.Core.UI.Services
{
    /// <summary>
    /// Biometric Touch/Face ID service
    /// </summary>
    public class BiometricService : IBiometricService
    {
        private readonly ICoreAppSettings appSettings;
        private readonly IDialogService dialogService;
        private readonly IFingerprint fingerprintService;
        /// <summary>
        /// Only used inside the opt-in question, so the user sees which app is asking.
        /// </summary>
        private readonly string applicationName;

        /// <summary>
        /// Biometric Touch/Face ID service
        /// </summary>
        /// <param name="appSettings"> Core App Settings Service</param>
        /// <param name="dialogService">Dialog Service</param>
        /// <param name="fingerprintService">Fingerprint service</param>
        /// <param name="applicationName">App name used to prompt user</param>
        public BiometricService(ICoreAppSettings appSettings,
                                IDialogService dialogService,
                                IFingerprint fingerprintService,
                                string applicationName)
        {
            this.appSettings = appSettings;
            this.dialogService = dialogService;
            this.fingerprintService = fingerprintService;
            this.applicationName = applicationName;
        }

        /// <summary>
        /// Request from user if they want to enable biometric
        /// </summary>
        public async Task AskUserToUseBiometric()
        {
            // Already asked don't ask anymore.
            if (this.appSettings.EnableBiometricAuthentication ||
                this.appSettings.HaveAskedBiometricAuthentication)
                return;

            // check if biometric is available
            var biometricsAvailability = await this.fingerprintService.GetAvailabilityAsync(true);

            // On simulators, emulators or devices without usable biometrics nothing is written to
            // settings, so the question is asked again on a later call once biometrics become
            // available.
            if (DeviceInfo.DeviceType == DeviceType.Physical && biometricsAvailability == FingerprintAvailability.Available)
            {
                // application message
                var applicationMessage = "Do you want to use Fingerprint, Trusted Face or Iris Authentication with " + applicationName + "?";
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    applicationMessage = "Do you want to use Face ID/Touch ID with " + applicationName + "?";
                }

                await this.dialogService.ShowConfirmation(applicationMessage, "Biometric Authentication", "Yes", "No", (answer) =>
                {
                    if (answer)
                    {
                        this.appSettings.EnableBiometricAuthentication = true;
                    }

                    // Set for either answer, so a user who says No is not asked again; only Yes
                    // also turns biometric authentication on.
                    this.appSettings.HaveAskedBiometricAuthentication = true;
                });
            }
        }

        /// <summary>
        /// Challenge user for Biometric authentication
        /// </summary>
        public async Task<FingerprintAuthenticationResult> Authenticate()
        {
            try
            {
                var biometricsAvailability = await this.fingerprintService.GetAvailabilityAsync(true);
                // All three conditions must hold, or control falls through to the null return.
                // That is the same value returned after an exception, so callers cannot tell a
                // disabled feature from a failure by the result alone.
                if (DeviceInfo.DeviceType == DeviceType.Physical && biometricsAvailability == FingerprintAvailability.Available
                    && this.appSettings.EnableBiometricAuthentication)
                {
                    var faceMessage = "Authenticate Fingerprint, Trusted Face or Iris Authentication.";
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        faceMessage = "Authenticate with Face ID or Touch ID.";
                    }

                    // AllowAlternativeAuthentication lets the platform offer its own non-biometric
                    // alternative, such as the device PIN or passcode, in the same prompt.
                    var authRequestConfig = new AuthenticationRequestConfiguration("Biometric Authentication", faceMessage)
                    {
                        AllowAlternativeAuthentication = true,
                    };

                    return await this.fingerprintService.AuthenticateAsync(authRequestConfig);
                }
            }
            catch (Exception ex)
            {
                // The error is reported and a message shown, then execution continues to the null
                // return instead of rethrowing.
                Crashes.TrackError(ex);
                await this.dialogService.ShowMessage(CoreUIResources.BiometricLoginError, CoreUIResources.ApplicationErrorTitle);
            }
            return null;
        }
    }
}
