/*
 * Prepares the sign-in screen. LoadSignInViewModel rebuilds the Autofac container, opens a
 * lifetime scope and initializes the environment service. Once the service's Config is loaded, it
 * resolves the real SigninPageViewModel from that scope. Meanwhile IsLoading, HasError and
 * ErrorMessage drive this placeholder view. If the configuration is missing, the user is offered a
 * retry; a declined retry or an exception leaves an error state and returns null.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Signin
{
    public class SigninPageInitialViewModel : BaseViewModel, ISignInPageViewModel
    {
        /// <summary>
        /// Change notifications fire only when the value actually differs, so repeated assignments
        /// of the same state do not refresh the view.
        /// </summary>
        public bool IsLoading { get => isLoading; set { if (!value.Equals(isLoading)) { isLoading = value; OnPropertyChanged(nameof(IsLoading)); } } }
        public bool HasError { get => hasError; set { if (!value.Equals(hasError)) { hasError = value; OnPropertyChanged(nameof(HasError)); } } }
        public System.Windows.Input.ICommand LoginCommand { get; set; }
        public System.Windows.Input.ICommand CancelCommand { get; }
        public async Task<SigninPageViewModel> LoadSignInViewModel()
        {
            HasError = false;
            IsLoading = true;
            ErrorMessage = "";

            try
            {
                // The container is rebuilt on every call, including each retry, so every attempt
                // starts from a fresh registration set.
                var appSetup = new AppSetup();
                appSetup.BuildContainer(false);
                var scope = AppIocSetup.Container.BeginLifetimeScope();
                // The environment service and the returned view model come from the same scope, so
                // the view model sees the initialized configuration.
                var environmentService = scope.Resolve<IEnvironmentService>();

                await environmentService.Initialize();

                // A null Config after Initialize counts as a failed load, even though no exception
                // was thrown.
                if (environmentService.Config == null)
                {
                    if (await Application.Current.MainPage.DisplayAlert("Cloud Configuration", "The application could not load the environment configuration for the cloud services, and this configuration is required to run the application.  This is generally due to some sort of internet connectivity issue.  Do you want to retry?", "Retry", "Cancel"))
                    {
                        // Retry recurses into the whole setup and passes its result straight back
                        // to the caller.
                        return await LoadSignInViewModel();
                    }
                    else
                    {
                        // The error state is queued onto the main thread, and null is returned
                        // before that update necessarily runs.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            IsLoading = false;
                            HasError = true;
                            ErrorMessage = "Failed to load the application cloud environment configuration.";
                        });
                        return null;
                    }
                }

                return scope.Resolve<SigninPageViewModel>();
            }
            catch (Exception ex)
            {
                // An exception during setup leaves the same error state as a declined retry, and
                // the exception is also reported to App Center Crashes.
                IsLoading = false;
                HasError = true;
                ErrorMessage = "Failed to load the application cloud environment configuration.";
                Crashes.TrackError(ex);
            }
            return null;
        }

        /// <summary>
        /// Starts true so the view shows loading before LoadSignInViewModel is first called.
        /// </summary>
        private bool isLoading = true;
        private bool hasError;
    }
}
