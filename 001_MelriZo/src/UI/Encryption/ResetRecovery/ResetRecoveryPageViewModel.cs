/*
 * View model for a page where the user sets a new recovery question and answer. Both fields carry
 * validation rules, and NextCommand checks them before doing any work. When both pass, it sends
 * the passcode from Parameter plus the new question and answer to the encryption keys service,
 * logs an analytics event, then calls the completion callback from Parameter. Parameter must be
 * assigned before NextCommand runs, since the command reads it.
 */
using MelriZo.Services.Interfaces;
using System;
using BelbeLor.Core.UI.ViewModels;
using BelbeLor.Core.Validations;
using System.Windows.Input;
using Xamarin.Forms;
using Autofac;
using System.Net.Http.Headers;
using MelriZo.UI.Encryption.SetRecovery;

namespace MelriZo.UI.Encryption.ResetRecovery
{
    public class ResetRecoveryPageViewModel : BaseViewModel, IPageViewModel<SetRecoveryPageOptions>
    {
        #region Public Properties

        public SetRecoveryPageOptions Parameter { get; set; }

        public ValidatableObject<string> RecoveryQuestion { get; } = new ValidatableObject<string>();
        public ValidatableObject<string> RecoveryQuestionAnswer { get; } = new ValidatableObject<string>();
        #endregion


        #region Public Methods
        public ResetRecoveryPageViewModel(IUserEncryptionKeysService userEncryptionKeysService, IAppAnalyticsService appAnalyticsService)
        {
            #region Question

            // Each field gets a not-blank rule and a minimum-length rule; the messages set eight
            // characters for the question and four for the answer.
            RecoveryQuestion.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Recovery question cannot be blank." });
            RecoveryQuestion.Validations.Add(new MinimumLengthRequiredRule(8) { ValidationMessage = "Recovery question should be at least eight (8) characters long." });
            RecoveryQuestionAnswer.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Recovery question answer cannot be blank." });
            RecoveryQuestionAnswer.Validations.Add(new MinimumLengthRequiredRule(4) { ValidationMessage = "Recovery question answer should be at least four (4) characters long." });

            #endregion
                NextCommand = new Command(async () =>
                {
                    // Both fields are validated as separate statements so that each shows its own
                    // messages, even when the first one fails.
                    RecoveryQuestion.Validate();
                    RecoveryQuestionAnswer.Validate();
                // If either field is invalid, the command ends here, with no service call, event
                // or completion.
                if (RecoveryQuestion.IsValid && RecoveryQuestionAnswer.IsValid)
                    await ExecuteAsync(async () =>
                    {
                        // Parameter.SecurityPasscode comes from the options object the caller
                        // passed in.
                        await userEncryptionKeysService.InitializeUserEncryption(
                           Parameter.SecurityPasscode,
                           RecoveryQuestion.Value,
                           RecoveryQuestionAnswer.Value);
                        appAnalyticsService.LogEvent("reset_security_recovery_question");
                        // The passcode flow is completed only after setup finishes and the event is
                        // logged. If setup throws, neither of the later steps runs and the error is
                        // shown.
                        await Parameter.SecurityPasscodeCompleted();
                    });

                });

        }
        #endregion
        #region Commands
        public ICommand NextCommand { get; }

        #endregion
    }


}
