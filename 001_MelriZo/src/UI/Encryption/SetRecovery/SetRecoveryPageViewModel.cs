/*
 * Collects a recovery question and answer after a security passcode has been chosen, validates
 * both, and on success initializes the user's encryption with the passcode and that pair. The
 * options object carries the passcode and a completion callback from the prior step, and the view
 * model reads them through Parameter, which must be set before NextCommand runs. After key setup
 * it logs analytics, attribution and push-tag events, then awaits the callback.
 */
using System;
using System.Windows.Input;
using Com.OneSignal;
using MelriZo.Services.Interfaces;
using Xamarin.Forms;
using BelbeLor.Core.UI.ViewModels;
using BelbeLor.Core.Validations;

namespace MelriZo.UI.Encryption.SetRecovery
{
    public class SetRecoveryPageOptions
    {
        public string SecurityPasscode { get; set; }

        /// <summary>
        /// Awaited as the final step of NextCommand, only after encryption setup and every logging
        /// call have finished.
        /// </summary>
        public Func<System.Threading.Tasks.Task> SecurityPasscodeCompleted { get; set; }
    }

    public class SetRecoveryPageViewModel : BaseViewModel, IPageViewModel<SetRecoveryPageOptions>
    {
        public ValidatableObject<string> RecoveryQuestion { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> RecoveryQuestionAnswer { get; } = new ValidatableObject<string>();

        public SetRecoveryPageViewModel(IUserEncryptionKeysService userEncryptionKeysService, IAppAnalyticsService appAnalyticsService,
            IAttributionService attributionService)
        {
            RecoveryQuestion.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Recovery question cannot be blank."});
            RecoveryQuestion.Validations.Add(new MinimumLengthRequiredRule(8) { ValidationMessage = "Recovery question should be at least eight (8) characters long."});

            RecoveryQuestionAnswer.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Recovery question answer cannot be blank."});
            RecoveryQuestionAnswer.Validations.Add(new MinimumLengthRequiredRule(4) { ValidationMessage = "Recovery question answer should be at least four (4) characters long."});

            NextCommand = new Command(async () =>
            {
                // Both fields are validated before either result is checked, so each one's
                // messages are refreshed even when the other fails.
                RecoveryQuestion.Validate();
                RecoveryQuestionAnswer.Validate();

                // If either field is invalid the command ends here without touching the encryption
                // service.
                if(RecoveryQuestion.IsValid && RecoveryQuestionAnswer.IsValid)
                    await ExecuteAsync(async () =>
                    {
                        await userEncryptionKeysService.InitializeUserEncryption(Parameter.SecurityPasscode, RecoveryQuestion.Value,
                            RecoveryQuestionAnswer.Value);

                        appAnalyticsService.LogEvent("set_security_recovery_question");
                        attributionService.LogEvent("af_complete_registration");
                        attributionService.LogEvent("af_start_trial");
                        OneSignal.Current.SendTag("complete_registration", "1");

                        // The callback is invoked without a null check, so it must be set in the
                        // options.
                        await Parameter.SecurityPasscodeCompleted.Invoke();
                    });
            });
        }

        public SetRecoveryPageOptions Parameter { get; set; }

        public ICommand NextCommand { get; }
    }
}
