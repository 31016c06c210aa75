/*
 * Supplies an about screen with the signed-in user's email and auth provider, the configured
 * environment and a combined version label, plus a back command. Every value is read once in the
 * constructor from injected services, so later changes in those services do not show here. Each
 * setter raises a change notification only when the new value differs.
 */
using System;
using System.Windows.Input;
using MelriZo.Services.Interfaces;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models.Users;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.About
{
    public class AboutPageViewModel : BaseViewModel, IPageViewModel
    {
        #region Private Fields
        private string email;
        private string environment;
        private string authProvider;
        private string appVersion;
        #endregion //Private Fields

        public AboutPageViewModel(IUserDataService userDataService, IEnvironmentService environmentService, IAppVersionService appVersionService, INavigationService navigationService)
        {
            BackCommand = navigationService.BackCommand;

            // A null CurrentUser would throw here, so this view model needs a signed-in user when
            // it is built.
            Email = userDataService.CurrentUser.Email;
            Environment = environmentService.Config.Environment;
            AuthProvider = userDataService.CurrentUser.AuthProvider;

            // Relies on Environment being assigned first. For example, version "1.2" and
            // environment "Dev" give "1.2 - Dev".
            AppVersion = appVersionService.Version + " - " + Environment;
        }

        #region Public Properties 
        public ICommand BackCommand { get; }

        public string Email
        {
            get { return email; }
            set
            {
                // Strings compare by value, so assigning identical text raises no notification.
                if (value != email)
                {
                    email = value;
                    OnPropertyChanged(nameof(Email));
                }
            }
        }

        public string AppVersion
        {
            get { return appVersion; }
            set
            {
                if (value != appVersion)
                {
                    appVersion = value;
                    OnPropertyChanged(nameof(AppVersion));
                }
            }
        }

        public string Environment
        {
            get { return environment; }
            set
            {
                if (value != environment)
                {
                    environment = value;
                    OnPropertyChanged(nameof(Environment));
                }
            }
        }

        public string AuthProvider
        {
            get { return authProvider; }
            set
            {
                if (value != authProvider)
                {
                    authProvider = value;
                    OnPropertyChanged(nameof(AuthProvider));
                }
            }
        }
        #endregion
    }
}
