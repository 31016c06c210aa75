/*
 * Lets a user edit their profile after onboarding. The shared base class loads the profile when
 * the page loads. The profile is saved when the page disappears rather than through an explicit
 * save button, and an analytics event is logged at that point each time.
 */
using MelriZo.Services.Interfaces;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.UI.Interfaces;

namespace MelriZo.UI.UserProfile.Update
{
    public class UserProfileUpdatePageViewModel : UserProfileEditViewModel, IPageViewModel
    {
        private readonly IAppAnalyticsService appAnalyticsService;

        public UserProfileUpdatePageViewModel(
            IUserProfileDataService userProfileDataService,
            IUserDataService userDataService,
            INavigationService navigationService,
            IAppAnalyticsService appAnalyticsService,
            IDialogService dialogService)
            : base(userProfileDataService, dialogService, userDataService)
        {
            this.appAnalyticsService = appAnalyticsService;
            // Back reuses the navigation service's shared home command instead of a command
            // specific to this page.
            BackCommand = navigationService.HomeCommand;
        }

        public ICommand BackCommand { get; }

        protected override async Task LoadPage()
        {
            await LoadProfile();
        }

        public override async Task PageDisappearing()
        {
            appAnalyticsService.LogEvent("update_user_profile");

            // The save's boolean result is ignored, so leaving with an invalid field simply skips
            // the update.
            await ExecuteAsync(async() => await SaveUserProfile());
        }
    }
}
