/*
 * Backs a page that shows and shares a personal registration link. When the page appears, it asks
 * the sponsor registration service to add a pending app license. If that succeeds, it builds the
 * link from the configured base URL, the current user's sponsor id and the service's session id.
 * The share command sends that link with a message naming the sponsor. IsBusy stays true from
 * construction until the appearing work ends.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Registration.User
{
    public class UserRegistrationPageViewModel : BaseViewModel, IPageViewModel, IPageEventsViewModel
    {
        private readonly IEnvironmentService environmentService;
        private readonly IUserDataService userDataService;
        private readonly ISponsorRegistrationService sponsorRegistrationService;
        private string myUrl;

        public UserRegistrationPageViewModel(IEnvironmentService environmentService, INavigationService navigationService, IUserDataService userDataService, ISponsorRegistrationService sponsorRegistrationService)
        {
            this.environmentService = environmentService;
            this.userDataService = userDataService;
            this.sponsorRegistrationService = sponsorRegistrationService;
            BackCommand = navigationService.BackCommand;
            // Starts busy because the link only exists after PageAppearing has run.
            IsBusy = true;

            ShareMyUrlCommand = new Command(async () =>
            {
                // MyUrl is read when the command runs, so sharing before the link is set puts an
                // empty string where the link goes.
                var request = new ShareTextRequest
                {
                    Text = $"Use the following link to sign-in or create a EZ Estate user account, so you can be added as a customer of {userDataService.CurrentUser.RegisteredSponsor.Name} with the EZ Estate app.\n\n{MyUrl}",
                    Title = "My EZ Estate Registration"
                };
                await Share.RequestAsync(request);
            });
        }

        public ICommand BackCommand { get; }

        public ICommand ShareMyUrlCommand { get; }

        public string MyUrl
        {
            get { return myUrl; }
            set
            {
                // Equal strings leave the field alone and raise no notification; the first real
                // assignment always differs from the initial null.
                if (!value.Equals(myUrl))
                {
                    myUrl = value;
                    OnPropertyChanged();
                }
            }
        }

        public async Task PageAppearing()
        {
            var licenseAdded = await sponsorRegistrationService.AddPendingAppLicense();
            if (licenseAdded)
                MyUrl = $"{environmentService.Config.MyUrl}/register/{userDataService.CurrentUser.RegisteredSponsor.Id}/{sponsorRegistrationService.RegistrationSessionId}";
            // Cleared even when no license was added, so the page stops showing busy with MyUrl
            // left unset.
            IsBusy = false;
        }

        public async Task PageDisappearing()
        {
            // Nothing happens when the page leaves; awaiting a completed task only fills the async
            // signature.
            await Task.CompletedTask;
        }
    }
}
