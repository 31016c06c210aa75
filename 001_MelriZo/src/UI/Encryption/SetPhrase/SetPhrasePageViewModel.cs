/*
 * Collects a security passcode and its confirmation, validates both, and passes the passcode on to
 * the recovery setup step. The constructor attaches the validation rules. The command runs those
 * rules and, only when both fields pass, logs an event and navigates with the passcode and the
 * Parameter callback. A change handler on the passcode keeps a strength label up to date for
 * display.
 */
using System;
using System.ComponentModel;
using BelbeLor.Core.Extensions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using BelbeLor.Core.UI.ViewModels;
using MelriZo.Services.Interfaces;
using BelbeLor.Core.Validations;
using Microsoft.AppCenter.Crashes;
using MelriZo.UI.Encryption.SetRecovery;

namespace MelriZo.UI.Encryption.SetPhrase
{
    public class SetPhrasePageViewModel : BaseViewModel, IPageViewModel<Func<Task>>
    {
        private string unlockCodeStrength;

        public ValidatableObject<string> EncryptionPasscode { get; } = new ValidatableObject<string>();
        public ValidatableObject<string> EncryptionPasscodeConfirmation { get; } = new ValidatableObject<string>();

        public SetPhrasePageViewModel(INavigationService navigationService, IAppAnalyticsService appAnalyticsService)
        {
            EncryptionPasscode.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Security Passcode cannot be blank." });
            EncryptionPasscode.Validations.Add(new MinimumLengthRequiredRule(8) { ValidationMessage = "Security Passcode should be at least eight (8) characters long." });
            // The match rule receives the passcode object itself rather than a copied string.
            EncryptionPasscodeConfirmation.Validations.Add(new MustMatchRule(EncryptionPasscode) { ValidationMessage = "Security Passcode confirmation does not match."});
            
            EncryptionPasscode.PropertyChanged += EncryptionPasscode_PropertyChanged;

            NextCommand = new Command(() => {
                try
                {
                    // Both fields are validated before either result is checked, so a failing
                    // passcode does not stop the confirmation's state from being refreshed.
                    EncryptionPasscode.Validate();
                    EncryptionPasscodeConfirmation.Validate();

                    if (EncryptionPasscodeConfirmation.IsValid && EncryptionPasscode.IsValid)
                    {
                        appAnalyticsService.LogEvent("set_security_passcode");

                        var setRecoveryPageOptions = new SetRecoveryPageOptions
                        {
                            SecurityPasscode = EncryptionPasscode.Value,
                            SecurityPasscodeCompleted = this.Parameter
                        };

                        navigationService.Navigate<SetRecoveryPageViewModel, SetRecoveryPageOptions>(setRecoveryPageOptions);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from validation, logging or navigation is reported to App
                    // Center and swallowed rather than thrown to the command's caller.
                    Crashes.TrackError(ex);
                } 
            });
        }

        public ICommand NextCommand { get; }

        /// <summary>
        /// The handler does not check e.PropertyName, so a change to any property of the passcode
        /// object triggers a recomputation, not just a change to its value.
        /// </summary>
        private void EncryptionPasscode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string newStrength;

            switch (EncryptionPasscode.Value.GetPasswordStrength())
            {
                case PasswordStrength.VeryWeak:
                    newStrength = "Very Weak";
                    break;
                case PasswordStrength.Weak:
                    newStrength = "Weak";
                    break;
                case PasswordStrength.Medium:
                    newStrength = "Medium";
                    break;
                case PasswordStrength.Strong:
                    newStrength = "Strong";
                    break;
                case PasswordStrength.VeryStrong:
                    newStrength = "Very Strong";
                    break;
                // Any strength value not listed above gives an empty label.
                default:
                    newStrength = "";
                    break;
            }

            UnlockCodeStrength = newStrength;
        }

        public string UnlockCodeStrength
        {
            get => unlockCodeStrength; 
            set 
            { 
                // Notifies the view only on a real change. For example, typing one more character
                // that keeps the rating at "Weak" raises nothing.
                if (value != unlockCodeStrength)
                {
                    unlockCodeStrength = value; 
                    OnPropertyChanged(nameof(UnlockCodeStrength));
                }
            }
        }

        /// <summary>
        /// Forwarded as SecurityPasscodeCompleted when the command runs, so it must be set before
        /// then or null is passed on.
        /// </summary>
        public Func<Task> Parameter { get; set; }
    }
}
