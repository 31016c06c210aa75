/*
 * Runs a popup that asks for the security passcode. The passcode is checked by decrypting a stored
 * verification value with it. Unlock, Cancel and ForgotPasscode each close the popup, then report
 * to the caller's callback or open the reset page. The two constructors differ only in the
 * callback type: the Func variant also receives the passcode, the Action variant only the outcome.
 * A successful check stores the current time under lastPromptKeyName and logs an analytics event.
 * A failed decrypt sends a "security-passcode-attempt-failed" MessagingCenter message.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MelriZo.Resx;
using MelriZo.Services;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Encryption.Reset;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;
using BelbeLor.Core.Validations;

namespace MelriZo.UI.SecurityPasscode
{
    public class SecurityPasscodePromptPageViewModel : BaseViewModel
    {
        readonly IAppSettings appSettings;
        readonly IUserDataService userDataService;
        readonly IAppAnalyticsService appAnalyticsService;
        readonly INavigationService navigationService;
        /// <summary>
        /// Preferences key that receives the time of the last successful unlock; the key is chosen
        /// by the caller, so each key keeps its own timestamp.
        /// </summary>
        readonly string lastPromptKeyName;

        /// <summary>
        /// The callback receives (true, passcode) after a successful unlock and (false, null) on
        /// cancel.
        /// </summary>
        public SecurityPasscodePromptPageViewModel(IAppSettings appSettings,
                                                    IPopupNavigation popupNavigation,
                                                   IUserDataService userDataService,
                                                   IAppAnalyticsService appAnalyticsService,
                                                   INavigationService navigationService,
                                                   Func<bool, string, Task> callback,
                                                    string lastPromptKeyName)
        {
            this.appSettings = appSettings;
            this.userDataService = userDataService;
            this.appAnalyticsService = appAnalyticsService;
            this.navigationService = navigationService;
            this.lastPromptKeyName = lastPromptKeyName;

            UnlockCommand = new Command(async () =>
            {
                // Validation runs before the switch to the main thread; on failure the popup stays
                // open and the callback is not invoked.
                if (await ValidatePasscode())
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await popupNavigation.PopAsync();
                        await callback.Invoke(true, Passcode.Value);
                    });
            });
            CancelCommand = new Command(async () =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await popupNavigation.PopAsync();
                    await callback.Invoke(false, null);
                });
            });

            // Forgot-passcode closes the popup and opens the reset page without invoking the
            // callback, so the caller gets no result in that case.
            ForgotPasscodeCommand = new Command(async () =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await popupNavigation.PopAsync();
                    navigationService.Navigate<ResetPasscodePageViewModel>(true);
                });
            });

            // Created before AddValidations, which adds its rule to this object's Validations
            // collection.
            Passcode = new ValidatableObject<string>();

            AddValidations();
        }

        /// <summary>
        /// Same flow with an Action&lt;bool&gt; callback, except that here the passcode check
        /// itself runs inside the main-thread delegate.
        /// </summary>
        public SecurityPasscodePromptPageViewModel(IAppSettings appSettings,
                                                    IPopupNavigation popupNavigation,
                                                    IUserDataService userDataService,
                                                    IAppAnalyticsService appAnalyticsService,
                                                    INavigationService navigationService,
                                                    Action<bool> callback,
                                                    string lastPromptKeyName)
        {
            this.appSettings = appSettings;
            this.userDataService = userDataService;
            this.appAnalyticsService = appAnalyticsService;
            this.navigationService = navigationService;
            this.lastPromptKeyName = lastPromptKeyName;

            UnlockCommand = new Command(async () =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    if (await ValidatePasscode())
                    {
                        await popupNavigation.PopAsync();
                        callback.Invoke(true);
                    }
                });
            });
            CancelCommand = new Command(async () =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await popupNavigation.PopAsync();
                    callback.Invoke(false);
                });
            });

            ForgotPasscodeCommand = new Command(async () =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await popupNavigation.PopAsync();
                    navigationService.Navigate<ResetPasscodePageViewModel>(true);
                });
            });

            Passcode = new ValidatableObject<string>();

            AddValidations();
        }

        public ValidatableObject<string> Passcode { get; }

        public ICommand UnlockCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ForgotPasscodeCommand { get; }

        void AddValidations()
        {
            // The only rule is non-empty input, so a blank entry fails before any settings are
            // read, any decryption is tried or any message is sent.
            Passcode.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter your security passcode." });
        }

        async Task<bool> ValidatePasscode()
        {
            Passcode.Validate();
            if (!Passcode.IsValid)
            {
                return false;
            }
            // The IV and the verification value come from app settings; the verification value is
            // stored as Base64 and decoded just below.
            var iv = await appSettings.GetIV();
            var securityPassCodeVerification = await appSettings.GetSecurityPassCodeVerification();
            try
            {
                // The entered passcode is the decryption key material, with the salt size taken
                // from UserEncryptionKeysService; a null or empty result counts as a wrong
                // passcode.
                var isValid = !string.IsNullOrEmpty(CryptographyHelper.DecryptKeyWithPasscode(Passcode.Value, iv,
                    Convert.FromBase64String(securityPassCodeVerification), UserEncryptionKeysService.SaltSize));
                if (isValid)
                {
                    // DateTime.Now records local time under the caller's key.
                    Preferences.Set(lastPromptKeyName, DateTime.Now);
                    appAnalyticsService.LogEvent("security_passcode_verify", "Success", isValid.ToString());
                }
                else
                {
                    MessagingCenter.Send(this, "security-passcode-attempt-failed");
                }
                return isValid;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                // A CryptographicException counts as a wrong passcode and sends the same failure
                // message as an empty result.
                MessagingCenter.Send(this, "security-passcode-attempt-failed");
                return false;
            }
            catch (Exception e)
            {
                // Any other exception, such as a FormatException from Convert.FromBase64String on
                // malformed settings data, is only written to the console; no failure message is
                // sent and the method falls through to return false.
                Console.WriteLine(e.Message);
            }

            return false;
        }
    }
}
