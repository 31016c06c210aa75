/*
 * Drives the onboarding step of profile editing. The shared base class loads and validates the
 * profile fields. The next command logs an analytics event and saves. Only when the save passes
 * validation does it invoke the continuation passed in as the page parameter.
 */
using MelriZo.Services.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.UI.Interfaces;

namespace MelriZo.UI.UserProfile.Onboard
{
    public class UserProfileOnboardPageViewModel : UserProfileEditViewModel, IPageViewModel<Func<Task>>
    {
        public UserProfileOnboardPageViewModel(
            IUserDataService userDataService,
            IUserProfileDataService userProfileDataService,
            IDialogService dialogService,
            IAppAnalyticsService appAnalyticsService)
            : base(userProfileDataService, dialogService, userDataService)
        {
            NextCommand = new Command(async() =>
            {
                // The event is logged on every tap, before validation, so it counts attempts
                // rather than successful saves.
                appAnalyticsService.LogEvent("update_user_profile_onboard");

                await ExecuteAsync(async() => await OnNext());
            });
        }

        private async Task OnNext()
        {
            if (await SaveUserProfile())
            {
                // Parameter must be set before the command runs, since a null value would throw
                // here after the profile is already saved.
                await Parameter.Invoke();
            }
        }

        public ICommand NextCommand { get; }

        public Func<Task> Parameter { get; set; }

        protected override async Task LoadPage()
        {
            await LoadProfile();
        }
    }
}
