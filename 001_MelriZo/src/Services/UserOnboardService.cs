/*
 * Runs the checks a signed-in user must pass before the app continues, chaining them through
 * callbacks. ValidateOnboard stores the completed and failed actions, runs the acknowledgement
 * check, and then the encryption-key check. Each check either continues at once or navigates to a
 * page and hands it the continuation. The key check calls the completed action when keys are on
 * the device or a passcode unlocks downloaded keys. It passes that action to the set-phrase page
 * for new users and calls the failed action otherwise.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MelriZo.Models.Dtos;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Acknowledge;
using MelriZo.UI.Encryption.SetPhrase;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI;

namespace MelriZo.Services
{
    public class UserOnboardService : IUserOnboardService
    {
        private readonly IUserDataService userDataService;
        private readonly IUserProfileDataService userProfileDataService;
        private readonly IUserEncryptionKeysDataService userEncryptionKeysDataService;
        private readonly ISecurityPasscodeService securityPasscodeService;
        private readonly IEnvironmentService environmentService;
        private readonly INavigationService navigationService;
        private readonly IAppSettings appSettings;
        private Func<Task> onboardValidationCompletedAction;
        private Func<Task> onboardValidationFailedAction;
  
        public UserOnboardService(
            IUserDataService userDataService,
            IUserProfileDataService userProfileDataService,
            IUserEncryptionKeysDataService userEncryptionKeysDataService,
            ISecurityPasscodeService securityPasscodeService,
            IEnvironmentService environmentService,
            INavigationService navigationService, 
            IAppSettings appSettings)
        {
            this.userDataService = userDataService;
            this.userProfileDataService = userProfileDataService;
            this.userEncryptionKeysDataService = userEncryptionKeysDataService;
            this.securityPasscodeService = securityPasscodeService;
            this.environmentService = environmentService;
            this.navigationService = navigationService;
            this.appSettings = appSettings;
        }

        public async Task ValidateOnboard(Func<Task> completedAction, Func<Task> failedAction)
        {
            // Every later step reads these fields, including the passcode callback, so a second
            // ValidateOnboard call made before the first finishes replaces the actions the first
            // one would run.
            this.onboardValidationCompletedAction = completedAction;
            this.onboardValidationFailedAction = failedAction;

            await ValidateAcknowledgement(ValidateAcknowledgementComplete);
        }

        private async Task ValidateEncryptionKeys()
        {
            if (await this.userEncryptionKeysDataService.CheckIfEncryptionKeysOnDevice())
            {
                await this.onboardValidationCompletedAction();
                return;
            }

            var keys = await this.userEncryptionKeysDataService.DownloadEncryptionKeys();

            // A null download also lands here, since keys?. yields null for every field; any one
            // of the four being empty counts as a user without keys.
            if (string.IsNullOrEmpty(keys?.SymmetricDataIV) ||
                string.IsNullOrEmpty(keys?.RsaPrivateKey) ||
                string.IsNullOrEmpty(keys?.RsaPublicKey) ||
                string.IsNullOrEmpty(keys?.SymmetricDataKey))
            {
                // User isn't set up yet.
                this.navigationService.Navigate<SetPhrasePageViewModel, Func<Task>>(this.onboardValidationCompletedAction, true);
                return;
            }

            // Downloaded values are stored first, with the wrapped key only as the passcode check
            // value and the key slot empty until the passcode is known.
            await appSettings.StoreEncryptionSettings(string.Empty, keys.SymmetricDataIV, keys.RsaPrivateKey, keys.RsaPublicKey, keys.SymmetricDataKey);

            this.securityPasscodeService.PromptForSecurityPasscodeForDecrypt(async (success, passcode) =>
            {
                if (success)
                {
                    try
                    {
                        // The passcode unwraps the data key, and that key's string form is then
                        // the passcode for the RSA private key, matching how
                        // UserEncryptionKeysService wrapped it; any exception in these steps goes
                        // to the catch below.
                        var symmetricKeyRaw = CryptographyHelper.DecryptKeyWithPasscode(passcode, keys.SymmetricDataIV, Convert.FromBase64String(keys.SymmetricDataKey), UserEncryptionKeysService.SaltSize);
                        var rsaPublic = keys.RsaPublicKey;
                        var rsaPrivateRaw = CryptographyHelper.DecryptKeyWithPasscode(symmetricKeyRaw, keys.SymmetricDataIV, Convert.FromBase64String(keys.RsaPrivateKey), UserEncryptionKeysService.SaltSize);
                        // The decrypted result is read as Base64 of UTF-16 text, which gives back
                        // the XML that InitializeRsaKey encrypted with Encoding.Unicode.
                        rsaPrivateRaw = Encoding.Unicode.GetString(Convert.FromBase64String(rsaPrivateRaw));

                        // The last argument stays the wrapped key, so the verifier kept on the
                        // device is the same value the backend returned.
                        await appSettings.StoreEncryptionSettings(symmetricKeyRaw, keys.SymmetricDataIV, rsaPrivateRaw, rsaPublic, keys.SymmetricDataKey);

                        await this.onboardValidationCompletedAction();
                        return;
                    }
                    catch (Exception e)
                    {
                        // All five settings are blanked, which also clears the downloaded values
                        // written before the prompt.
                        await appSettings.StoreEncryptionSettings(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

                        Crashes.TrackError(e);
                    }
                }

                // Reached when the prompt reports no success or after the catch, and never after a
                // successful store, because of the return above.
                await this.onboardValidationFailedAction();
            });
        }

        private async Task ValidateAcknowledgement(
            Func<Task> validateAcknowledgementAction)
        {
            // If any of the three versions differs from the configured one, the user goes to the
            // acknowledgement page; only when all three match does the continuation run directly.
            if (this.userDataService.CurrentUser.DisclaimerVersion !=
                environmentService.Config.DisclaimerVersion ||
                this.userDataService.CurrentUser.PrivacyVersion !=
                (environmentService.Config.PrivacyVersion)||
                this.userDataService.CurrentUser.TermsVersion !=
                environmentService.Config.TermsVersion)
            {
                this.navigationService.Navigate<AcknowledgePageViewModel, Func<Task>>(validateAcknowledgementAction, true);
            }
            else
            {
                await validateAcknowledgementAction();
            }
        }
        
        private async Task ValidateAcknowledgementComplete()
        {
            await ValidateEncryptionKeys();
        }
    }
}
