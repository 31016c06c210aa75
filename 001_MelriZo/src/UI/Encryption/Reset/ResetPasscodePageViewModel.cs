/*
 * Lets a user regain access to encrypted data by answering a recovery question and choosing a new
 * security passcode. LoadPage downloads the recovery data and shows its question.
 * ValidateAnswerCommand checks the typed answer by trying to decrypt the recovery key with it.
 * DoneCommand validates the two passcode fields and runs ResetSecurityPasscode, which re-encrypts
 * the data key under the new passcode, signs it, uploads it and stores it locally. The
 * recoveryData field is filled by LoadPage and read by both the answer check and the reset, so
 * LoadPage must finish before either runs.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using MelriZo.Models.Dtos;
using MelriZo.Services;
using MelriZo.Services.Interfaces;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Extensions;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;
using BelbeLor.Core.Validations;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace MelriZo.UI.Encryption.Reset
{
    public class ResetPasscodePageViewModel : BaseDataPageViewModel, IPageViewModel
    {
        private readonly IUserEncryptionKeysDataService userEncryptionKeysDataService;
        private readonly IAppSettings appSettings;
        private readonly IUserDataService userDataService;
        /// <summary>
        /// Null until LoadPage completes; holds the recovery question, the data key encrypted with
        /// the answer, and the encrypted RSA private key.
        /// </summary>
        private UserEncryptionRecoveryData recoveryData;
        private string recoveryQuestion;
        /// <summary>
        /// Turns true only after an answer decrypts successfully; nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool setPasscode;
        private string unlockCodeStrength;

        public ValidatableObject<string> RecoveryQuestionAnswer { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> EncryptionPasscode { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> EncryptionPasscodeConfirmation { get; } = new ValidatableObject<string>();

        public ResetPasscodePageViewModel(
            IUserEncryptionKeysDataService userEncryptionKeysDataService,
            IAppSettings appSettings,
            IDialogService dialogService,
            IAppAnalyticsService appAnalyticsService,
            INavigationService navigationService,
            IUserDataService userDataService,
            ISecurityPasscodeService securityPasscodeService) : base(dialogService)
        {
            this.userEncryptionKeysDataService = userEncryptionKeysDataService;
            this.appSettings = appSettings;
            this.userDataService = userDataService;

            // Runs outside ExecuteAsync, so no busy message is shown and a wrong answer produces
            // no feedback beyond SetPasscode staying false.
            ValidateAnswerCommand = new Command(async () => await ValidateAnswer());

            DoneCommand = new Command(async () => await ExecuteAsync(async () =>
            {
                // Both fields are validated before the check, so the UI gets messages for each
                // field even when the first one fails.
                EncryptionPasscode.Validate();
                EncryptionPasscodeConfirmation.Validate();

                if (EncryptionPasscodeConfirmation.IsValid && EncryptionPasscode.IsValid)
                {
                    // The same IV is used later both to decrypt the recovery material and to
                    // encrypt the data key under the new passcode.
                    string ivBase64 = await appSettings.GetIV();

                    // The answer is decrypted again here rather than reusing ValidateAnswer's
                    // result, so it is the answer's current value that must still be correct.
                    await ResetSecurityPasscode(EncryptionPasscode.Value, RecoveryQuestionAnswer.Value, recoveryData.RecoverySymmetricDataKey, ivBase64);

                    appAnalyticsService.LogEvent("reset_security_passcode");

                    // Analytics and navigation happen only if the reset completes; an exception
                    // from ResetSecurityPasscode skips both.
                    navigationService.Navigate<UI.Main.MainPageViewModel>(true);
                }
            }, "Resetting security passcode...", true));

            CancelCommand = new Command(() =>
            {
                // Cancelling asks for the existing passcode and leaves this page only when that
                // prompt reports success; otherwise the user stays here.
                securityPasscodeService.PromptForSecurityPasscode(result =>
                {
                    if (result)
                    {
                        navigationService.Navigate<UI.Main.MainPageViewModel>(true);
                    }
                });
            });

            // Add validation rules to the fields
            EncryptionPasscode.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Security Passcode cannot be blank." });
            // For example, "abc12345" passes with eight characters, while "abc1234" fails with
            // seven.
            EncryptionPasscode.Validations.Add(new MinimumLengthRequiredRule(8) { ValidationMessage = "Security Passcode should be at least eight (8) characters long." });
            // The rule holds the EncryptionPasscode object itself, so it compares against that
            // field's value at the time Validate runs.
            EncryptionPasscodeConfirmation.Validations.Add(new MustMatchRule(EncryptionPasscode) { ValidationMessage = "Security Passcode confirmation does not match." });

            // Any property change on the passcode object recalculates the strength label from its
            // current Value.
            EncryptionPasscode.PropertyChanged += EncryptionPasscode_PropertyChanged;
        }

        public string RecoveryQuestion
        {
            get => recoveryQuestion;
            set
            {
                if (value != recoveryQuestion)
                {
                    recoveryQuestion = value;
                    OnPropertyChanged(nameof(RecoveryQuestion));
                }
            }
        }

        public bool SetPasscode
        {
            get => setPasscode;
            set
            {
                if (value != setPasscode)
                {
                    setPasscode = value;
                    OnPropertyChanged(nameof(SetPasscode));
                }
            }
        }

        public string UnlockCodeStrength
        {
            get => unlockCodeStrength;
            set
            {
                if (value != unlockCodeStrength)
                {
                    unlockCodeStrength = value;
                    OnPropertyChanged(nameof(UnlockCodeStrength));
                }
            }
        }

        public ICommand ValidateAnswerCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand DoneCommand { get; }

        /// <summary>
        /// Treats the answer as correct when decryption succeeds; the decrypted key itself is not
        /// kept. A CryptographicException leaves SetPasscode unchanged, and any other exception is
        /// reported to App Center and swallowed.
        /// </summary>
        private async Task ValidateAnswer()
        {
            string ivBase64 = await appSettings.GetIV();

            try
            {
                var newRecoverySymmetricKey = CryptographyHelper.DecryptTextWithPasscode(
                            RecoveryQuestionAnswer.Value,
                            ivBase64,
                            Convert.FromBase64String(recoveryData.RecoverySymmetricDataKey),
                            UserEncryptionKeysService.SaltSize);

                SetPasscode = true;
            }
            catch (CryptographicException)
            {
                // invalid recovery question answer is tried
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        protected override async Task LoadPage()
        {
            await ExecuteAsync(async () =>
            {
                // Shared by later steps; the question text is copied into a bindable property for
                // display.
                recoveryData = await userEncryptionKeysDataService.DownloadRecoveryKeyData();

                RecoveryQuestion = recoveryData.RecoveryQuestion;

            }, "Loading recovery data", true);

        }

        private void EncryptionPasscode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string newPasswordStrength;

            // Maps each strength level to a label; any value without a case yields an empty label.
            switch (PasswordChecker.GetPasswordStrength(EncryptionPasscode.Value))
            {
                case PasswordStrength.VeryWeak:
                    newPasswordStrength = "Very Weak";
                    break;
                case PasswordStrength.Weak:
                    newPasswordStrength = "Weak";
                    break;
                case PasswordStrength.Medium:
                    newPasswordStrength = "Medium";
                    break;
                case PasswordStrength.Strong:
                    newPasswordStrength = "Strong";
                    break;
                case PasswordStrength.VeryStrong:
                    newPasswordStrength = "Very Strong";
                    break;
                default:
                    newPasswordStrength = "";
                    break;
            }

            UnlockCodeStrength = newPasswordStrength;
        }

        /// <summary>
        /// Unwraps the data key with the recovery answer and re-encrypts it with the new passcode.
        /// The unwrapped key then decrypts the RSA private key, which signs the newly encrypted key
        /// before it is uploaded. Reads recoveryData directly, so LoadPage must have run first.
        /// </summary>
        public async Task ResetSecurityPasscode(string newSecurityPasscode, string recoveryQuestionAnswer, string recoverySymmetricDataKey, string symmetricIV)
        {
            // first decrypt the recovery backup key with the recovery answer
            var symmetricKeyBase64 = CryptographyHelper.DecryptKeyWithPasscode(
                recoveryQuestionAnswer,
                symmetricIV,
                Convert.FromBase64String(recoverySymmetricDataKey),
                UserEncryptionKeysService.SaltSize);

            // encryptedDataKeyForUser = symmetricKey encrypted with the user's new security passcode
            var encryptedDataKeyForUser = CryptographyHelper.EncryptWithKeyPasscode(
                newSecurityPasscode,
                symmetricIV,
                Convert.FromBase64String(symmetricKeyBase64),
                UserEncryptionKeysService.SaltSize,
                5000);

            // decrypt private RSA key
            var rsaPrivateKeyBase64 = CryptographyHelper.DecryptKeyWithPasscode(
                symmetricKeyBase64,
                symmetricIV,
                Convert.FromBase64String(recoveryData.RsaPrivateKey),
                UserEncryptionKeysService.SaltSize);

            // The decrypted private key is base64 of UTF-16 text holding the key's XML form.
            var rsaPrivateKeyString = Encoding.Unicode.GetString(Convert.FromBase64String(rsaPrivateKeyBase64));

            var rsaProvider = new RSACryptoServiceProvider();
            rsaProvider.FromXmlString(rsaPrivateKeyString);

            // dataSignature = sign the encryptedDataKeyForUser with the RSA private key
            var encryptedDataKeyForUserArray = Convert.FromBase64String(encryptedDataKeyForUser);
            // Signs the decoded bytes of the encrypted key, not its base64 text, using a SHA-512
            // hash.
            var dataSignature = Convert.ToBase64String(rsaProvider.SignData(encryptedDataKeyForUserArray, SHA512.Create()));

            // send the encrypted data key and its signature up
            var resetKey = new UserEncryptionReset
            {
                SymmetricDataKey = encryptedDataKeyForUser,
                SymmetricDataKeySignature = dataSignature
            };

            // The upload comes before the local store, so if it throws, the local encryption
            // settings keep their old values.
            await userEncryptionKeysDataService.ResetPasscode(resetKey);

            // store the symmetricDataKey locally for the user
            await appSettings.StoreResetEncryptionSettings(symmetricKeyBase64, encryptedDataKeyForUser);

        }
    }
}
