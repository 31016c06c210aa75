/*
 * Drives the sign-in page on top of LoginPageViewModelBase. LoginCommand counts presses: a first
 * press retries the sign-in, and a second consecutive press logs out and signs in from scratch.
 * After authentication, LoginCompleted records the user with analytics and OneSignal, runs the
 * onboarding check, and then prompts for the security passcode. A confirmed passcode navigates to
 * the main page. A cancelled passcode sets a flag so the next press skips authentication.
 * CancelLogin clears all of this state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Com.OneSignal;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Main;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using BelbeLor.Core;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models.Users;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Signin
{
    public class SigninPageViewModel : LoginPageViewModelBase, IPageViewModel, ISignInPageViewModel
    {
        #region variables
        private readonly IUserDataService userDataService;
        private readonly IAuthenticationService authenticationService;
        private readonly INavigationService navigationService;
        private readonly ISecurityPasscodeService securityPasscodeService;
        private readonly IUserOnboardService userOnboardService;
        private readonly IAppAnalyticsService appAnalyticsService;
        /// <summary>
        /// Presses of LoginCommand since the last reset; reaching 2 forces a logout and fresh
        /// login, and CancelLogin also sets it back to 0.
        /// </summary>
        private int loginRetries;
        /// <summary>
        /// Set when the passcode prompt is dismissed, meaning authentication already succeeded; the
        /// next ordinary press resumes at LoginCompleted.
        /// </summary>
        private bool canceledSecurityPasscodePrompt;
        #endregion

        #region properties
        public System.Windows.Input.ICommand LoginCommand { get; }
        public System.Windows.Input.ICommand CancelCommand { get; }
        #endregion

        public SigninPageViewModel(
            IUserDataService userDataService,
            IAppSettings appSettings,
            IEnvironmentService environmentService,
            IAuthenticationService authenticationService,
            IDatabaseUtilitiesService databaseUtilitiesService,
            INavigationService navigationService,
            IEnumerable<ILogoutHandler> logoutHandlers,
            IBiometricService biometricService,
            ISecurityPasscodeService securityPasscodeService,
            IUserOnboardService userOnboardService,
            IAppAnalyticsService appAnalyticsService
            ) : base(userDataService, appSettings, environmentService, authenticationService, databaseUtilitiesService, logoutHandlers, biometricService)
        {
            this.userDataService = userDataService;
            this.authenticationService = authenticationService;
            this.navigationService = navigationService;
            this.securityPasscodeService = securityPasscodeService;
            this.userOnboardService = userOnboardService;
            this.appAnalyticsService = appAnalyticsService;

            // Example: the first press takes loginRetries to 1 and follows the retry path; a
            // second press takes it to 2, resets it to 0, logs out and calls TryLogin.
            LoginCommand = new Command(async () =>
                {
                    IsLoading = true;
                    HasError = false;
                    ErrorMessage = "";

                    loginRetries++;
                    if (loginRetries >= 2)
                    {
                        // Reset before logging out, so the next press goes back to the ordinary
                        // retry path and signs in again.
                        loginRetries = 0;
                        // Cleared here as well, so the fresh login is not short-circuited back
                        // into LoginCompleted.
                        canceledSecurityPasscodePrompt = false;
                        appAnalyticsService.LogEvent("user_login_retry_logout");
                        await authenticationService.Logout();
                        await TryLogin();
                    }
                    else
                    {
                        appAnalyticsService.LogEvent("user_login_retry");
                        // After a dismissed passcode prompt, authentication is skipped and
                        // onboarding and the passcode prompt run again.
                        if (canceledSecurityPasscodePrompt)
                        {
                            await LoginCompleted();
                        }
                        else
                        {
                            await TryLogin();
                        }
                    }
                }
            );
            CancelCommand = new Command(async () => await CancelLogin());
        }

        /// <summary>
        /// Used both by CancelCommand and by the onboarding cancel callback, and returns the page
        /// to an idle state with no error and a zero press count.
        /// </summary>
        private async Task CancelLogin()
        {
            canceledSecurityPasscodePrompt = false;
            appAnalyticsService.LogEvent("user_login_user_cancel");
            await authenticationService.Logout();
            IsLoading = false;
            HasError = false;
            ErrorMessage = "";
            loginRetries = 0;
        }

        protected async override Task UpgradeFromPreviousVersion()
        {
            // No upgrade work is done; the override completes immediately.
            await Task.CompletedTask;
        }

        protected override void LoadSponsorInfo()
        {
            SponsorName = "Sponsor Needs Implemented";
            HasSponsor = !string.IsNullOrEmpty(SponsorName);
        }

        protected override async Task LoginCompleted()
        {
            // Analytics and OneSignal identity are set only when the current user has an Id, while
            // the onboarding check below runs either way.
            if (userDataService.CurrentUser?.Id != null)
            {
                await appAnalyticsService.SetUserId(userDataService.CurrentUser.Id);
                appAnalyticsService.LogEvent("user_login");

                // set new onesignal userid and email
                OneSignal.Current.SetEmail(userDataService.CurrentUser.Email);
                OneSignal.Current.SetExternalUserId(userDataService.CurrentUser.Id);
            }

            // The first callback continues to the passcode prompt, and the second cancels the
            // login through CancelLogin.
            await userOnboardService.ValidateOnboard(
                async () =>
                {
                    securityPasscodeService.PromptForSecurityPasscode(async (result) =>
                    {
                        // The passcode result handling runs through
                        // Device.InvokeOnMainThreadAsync, so navigation and property changes
                        // happen on the main thread.
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            if (result)
                            {
                                navigationService.Navigate<MainPageViewModel>(true);
                            }
                            else
                            {
                                // Loading stops but the session stays signed in. A later
                                // LoginCommand press then resumes here, unless it is the second
                                // press, which logs out instead.
                                canceledSecurityPasscodePrompt = true;
                                IsLoading = false;
                            }
                        });
                    });
                    // The callback returns as soon as the prompt is started and does not wait for
                    // the user's answer.
                    await Task.CompletedTask;
                },
                async () =>
                {
                    await CancelLogin();
                }
            );
        }

        #region interface
        /// <summary>
        /// The explicit interface members forward to the base-class properties, so the page can
        /// treat this and the initial view model alike through ISignInPageViewModel.
        /// </summary>
        bool ISignInPageViewModel.IsLoading { get => IsLoading; set => IsLoading = value; }
        bool ISignInPageViewModel.HasError { get => HasError; set => HasError = value; }
        string ISignInPageViewModel.ErrorMessage { get => ErrorMessage; set => ErrorMessage = value; }
        #endregion
    }
}
