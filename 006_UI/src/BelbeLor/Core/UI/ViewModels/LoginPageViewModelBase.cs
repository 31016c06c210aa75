/*
 * Drives app startup on the login page. ViewLoaded initializes the authentication service, the
 * database and any upgrade, loads sponsor info, then calls TryLogin up to MaxRetries times.
 * TryLogin only starts the login; the outcome arrives later as MessagingCenter "login-success" or
 * "login-failed" messages, which it subscribes to once. On success, LoginSuccessful loads the user
 * profile, hands over to the subclass's LoginCompleted and then unsubscribes. On failure it logs
 * out and reports the error through this class's own ErrorMessage, HasError and IsLoading
 * properties.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Resources;
using BelbeLor.Core.UI.Interfaces;

namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// base class for login page view model that provides common service infrustructre and sets up the authentication and user profile service base objects
    /// </summary>
    public abstract class LoginPageViewModelBase : BaseViewModel
    {
        private string errorMessage = "";
        private readonly IUserDataService userDataService;
        private readonly ICoreAppSettings appSettings;
        private readonly IEnvironmentService environmentService;
        private readonly IAuthenticationService authenticationService;
        private readonly IDatabaseUtilitiesService databaseUtilitiesService;
        private readonly IEnumerable<ILogoutHandler> logoutHandlers;
        private readonly IBiometricService biometricService;

        private bool hasError;
        private bool hasSponsor;
        private string sponsorName;
        private int loginRetries;
        /// <summary>
        /// Starts true, so the page shows loading until a login outcome arrives.
        /// </summary>
        private bool isLoading = true;
        private string title = CoreResources.LoadingUserProfileProgressMessage;
        /// <summary>
        /// Stops a repeated TryLogin from subscribing twice; it is reset only after a profile loads
        /// and LoginCompleted finishes.
        /// </summary>
        private bool messageCenterLoginEventsConnected;

        protected LoginPageViewModelBase(IUserDataService userDataService,
                                         ICoreAppSettings appSettings,
                                         IEnvironmentService environmentService,
                                         IAuthenticationService authenticationService,
                                         IDatabaseUtilitiesService databaseUtilitiesService,
                                         IEnumerable<ILogoutHandler> logoutHandlers,
                                         IBiometricService biometricService)
        {
            this.userDataService = userDataService;
            this.appSettings = appSettings;
            this.environmentService = environmentService;
            this.authenticationService = authenticationService;
            this.databaseUtilitiesService = databaseUtilitiesService;
            this.logoutHandlers = logoutHandlers;
            this.biometricService = biometricService;
        }

        protected abstract Task UpgradeFromPreviousVersion();

        public bool IsLoading
        {
            get { return this.isLoading; }
            set
            {
                if (!value.Equals(isLoading))
                {
                    this.isLoading = value;
                    this.OnPropertyChanged(nameof(IsLoading));
                }
            }
        }
        /// <summary>
        /// This ErrorMessage hides the one in BaseViewModel, so values set here do not change
        /// IsError or the base error text.
        /// </summary>
        public string ErrorMessage
        {
            get { return this.errorMessage; }
            set
            {
                if (!value.Equals(errorMessage))
                {
                    this.errorMessage = value;
                    this.OnPropertyChanged(nameof(ErrorMessage));
                }
            }
        }

        public string SponsorName
        {
            get { return sponsorName; }
            set
            {
                if (!value.Equals(sponsorName))
                {
                    sponsorName = value;
                    OnPropertyChanged(nameof(SponsorName));
                }
            }
        }

        public bool HasSponsor
        {
            get { return hasSponsor; }
            set
            {
                if (!value.Equals(hasSponsor))
                {
                    hasSponsor = value;
                    OnPropertyChanged(nameof(HasSponsor));
                }
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                if (!value.Equals(title))
                {
                    title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        public bool HasError
        {
            get { return hasError; }
            set
            {
                if (!value.Equals(hasError))
                {
                    hasError = value;
                    OnPropertyChanged(nameof(HasError));
                }
            }
        }

        /// <summary>
        /// Failures are reported but swallowed, so startup continues; ViewLoaded checks DbContext
        /// afterwards and initializes again if it is null.
        /// </summary>
        private async Task InitializeDatabase()
        {
            try
            {
                this.Title = "Initializing database...";

                await this.databaseUtilitiesService.InitializeDatabase();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Sponsor info used on login page
        /// </summary>
        protected abstract void LoadSponsorInfo();

        /// <summary>
        /// Called when user login is complete.
        /// </summary>
        protected abstract Task LoginCompleted();

        protected async Task TryLogin()
        {
            if (!this.messageCenterLoginEventsConnected)
            {
                // Receive login success from the authentication service, either password or pull-to-refetch token after biometric authentication
                MessagingCenter.Subscribe<IAuthenticationService>(this, "login-success", async (sender) =>
                {
                    // Each login-success message runs the full profile load; LoginSuccessful
                    // catches its own exceptions.
                    await this.LoginSuccessful();
                });

                // receive login failure from the authentication service, either password or pull-to-refetch token after biometric authentication
                MessagingCenter.Subscribe<IAuthenticationService, string>(this, "login-failed", (sender, error) =>
                {
                    // A failure message sets no HasError and keeps the subscriptions, so a later
                    // success message from the service is still handled.
                    this.ErrorMessage = error;
                    this.IsLoading = false;
                });

                this.messageCenterLoginEventsConnected = true;
            }

            // Initiate a login
            await this.authenticationService.CheckLogin();
        }

        /// <summary>
        /// Login has succeeded.  Load the user profile and continue on to the next page.
        /// </summary>
        private async Task LoginSuccessful()
        {
            try
            {
                // Turned back on because a failure message may have switched it off before this
                // success arrived.
                this.IsLoading = true;

                // Session expiry can happen while offline
                await this.userDataService.LoadUserProfile(false);

                // A null CurrentUser after loading counts as a failed login rather than an
                // exception.
                if (this.userDataService.CurrentUser != null)
                {
                    // Profile loaded succesfully
                    await this.LoginCompleted();

                    // Unsubscribing only after LoginCompleted keeps the handlers live if
                    // LoginCompleted throws; the catch below then logs out.
                    MessagingCenter.Unsubscribe<IAuthenticationService>(this, "login-success");
                    MessagingCenter.Unsubscribe<IAuthenticationService, string>(this, "login-failed");
                    this.messageCenterLoginEventsConnected = false;
                }
                else
                {
                    // User profile load failed
                    this.IsLoading = false;
                    this.HasError = true;
                    this.ErrorMessage = "User login failed, Please try again later.";

                    await this.authenticationService.Logout();
                }
            }
            catch (Exception ex)
            {
                await this.authenticationService.Logout();

                this.IsLoading = false;
                this.HasError = true;
                // Unlike the null-profile branch, the exception text is appended to the message
                // shown.
                this.ErrorMessage = "User login failed, Please try again later.\n\n" + ex.Message;
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Page is ready and controls are available.  Initiate startup.
        /// </summary>
        public async Task ViewLoaded()
        {
            try
            {
                //// CRITICAL: ALWAYS ALWAYS ALWAYS do this or some implementations of authentication service will fail
                this.authenticationService.Initialize(this.environmentService, this.logoutHandlers, this.biometricService);

                await authenticationService.CheckBearerAudienceChange();

                // create and initialize the database
                await InitializeDatabase();

                await UpgradeFromPreviousVersion();

                // Fix Issue when application was minimised and DbContext returns as null
                if (this.databaseUtilitiesService.DbContext == null)
                {
                    await InitializeDatabase();
                }

                // Sponsor info is loaded only after the database setup and the upgrade step.
                LoadSponsorInfo();

                var maxRetries = this.appSettings.MaxRetries;
                var retryCount = 0;

                // A normal return from TryLogin ends the loop, so a retry happens only when
                // TryLogin throws. With MaxRetries 3, attempts run at counts 0, 1 and 2, and only
                // the third failure shows an alert. With MaxRetries 0 or less, no login is
                // attempted.
                while (retryCount < maxRetries)
                {
                    try
                    {
                        await this.TryLogin();

                        return;
                    }
                    catch (ApplicationException ex)
                    {
                        // Only the last attempt alerts, with the exception's own message; earlier
                        // ApplicationExceptions are retried silently and none are crash-reported.
                        if (retryCount == maxRetries - 1)
                            await Application.Current.MainPage.DisplayAlert(CoreUIResources.ApplicationErrorTitle,
                                                                                    ex.Message,
                                                                                    CoreResources.OK);

                        retryCount++;
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions are reported on every attempt, but the alert on the
                        // last one shows the generic authentication error instead of the exception
                        // text.
                        Crashes.TrackError(ex);

                        if (retryCount == maxRetries - 1)
                            await Application.Current.MainPage.DisplayAlert(CoreUIResources.ApplicationErrorTitle,
                                                                                    CoreResources.AuthenticationError,
                                                                                    CoreResources.OK);

                        retryCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when a setup step before the loop throws, or when an alert itself
                // throws; it shows the exception text, and no login is attempted after a setup
                // failure.
                Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert("Error Initialize Environment",
                        $"The application environment configuration could not be loaded.\n\n{ex.Message}", CoreResources.OK);
            }
        }
    }
}
