/*
 * Backs a page where a user types a registration code. A validated string property holds the
 * input. One command sends its value to the sponsor registration service and then pops one page.
 * Another command pops first and then asks the service to capture the identifier another way.
 */
using System.Windows.Input;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using BelbeLor.Core.UI.ViewModels;
using BelbeLor.Core.Validations;

namespace MelriZo.UI.Registration.Enter
{
    public class EnterRegistrationCodePageViewModel : BaseViewModel, IPageViewModel
    {
        private ValidatableObject<string> registrationCode = new ValidatableObject<string>();

        public EnterRegistrationCodePageViewModel(ISponsorRegistrationService sponsorRegistrationService, INavigationService navigationService)
        {
            BackCommand = navigationService.BackCommand;

            registrationCode.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Registration code cannot be blank." });
            // Runs the blank-code rule once against the empty initial value, so a validation
            // result exists before the user types.
            registrationCode.Validate();

            ProcessRegistrationCommand = new Command(async () =>
            {
                // If this call throws, the await stops the lambda and the page is not popped.
                await sponsorRegistrationService.ProcessUserIdRegistration(RegistrationCode.Value);

                await navigationService.Pop(1);
            });
            ScanRegistrationCode = new Command(async () =>
            {
                // The pop finishes before capture starts, so the capture step begins after this
                // page has left the stack.
                await navigationService.Pop(1);
                await sponsorRegistrationService.CaptureUserId();
            });
        }

        public ICommand ProcessRegistrationCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand ScanRegistrationCode { get; set; }

        public ValidatableObject<string> RegistrationCode
        {
            get => registrationCode;
            set
            {
                // PropertyChanged fires only when the whole object is replaced; edits to Value
                // made through the getter never reach this setter.
                if (registrationCode != value)
                {
                    registrationCode = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
