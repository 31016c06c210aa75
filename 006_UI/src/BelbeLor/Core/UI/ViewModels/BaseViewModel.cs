/*
 * Holds the shared state that page models bind to: change notification, a busy flag with its
 * message, an error message and a retry command. ExecuteAsync ties these together. It clears the
 * error, sets the busy message and stores a command that repeats the same call. It then runs the
 * delegate, turns exceptions into ErrorMessage and finally clears the busy state. IsBusy and
 * BusyMessage keep each other in step, so setting either one updates the other.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.UI.Interfaces;

namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// The main view model of the view
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged, IStatusViewModel, IBusyViewModel, IErrorViewModel
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Used to notify properties changes with properties that are not bindable
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChangedExplicit(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private string busyMessage;
        private bool isBusy;
        private string errorMessage;
        private bool loadedToggle;
        private ICommand retryExecuteCommand;

        /// <summary>
        /// Command to retry a failed execution.
        /// </summary>
        public ICommand RetryExecuteCommand
        {
            get { return retryExecuteCommand; }
            set
            {
                retryExecuteCommand = value;
                this.OnPropertyChanged(nameof(RetryExecuteCommand));

                // HasRetryExecuteCommand is derived, so its change is raised here by hand, but
                // only when a command is assigned.
                if (value != null)
                    this.OnPropertyChanged(nameof(HasRetryExecuteCommand));
            }
        }

        public bool LoadedToggle
        {
            get { return loadedToggle; }
            set
            {
                loadedToggle = value;
                this.OnPropertyChanged(nameof(LoadedToggle));
            }
        }

        public bool HasRetryExecuteCommand => RetryExecuteCommand != null;

        /// <summary>
        /// Indicates whether the view is busy.  Setting it to false clears the busy message.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (!value.Equals(isBusy))
                {
                    isBusy = value;
                    this.OnPropertyChanged(nameof(IsBusy));
                }

                // Every false assignment also empties BusyMessage, even when IsBusy was already
                // false.
                if (!value)
                {
                    this.BusyMessage = "";
                }
            }
        }

        public string BusyMessage
        {
            get { return busyMessage; }
            set
            {
                // A null value always passes this check because value?.Equals yields null. Setting
                // null therefore ends as an empty string: null is stored, IsBusy becomes false,
                // and IsBusy's setter writes "" back.
                if (value?.Equals(busyMessage) != true)
                {
                    busyMessage = value;
                    OnPropertyChanged(nameof(BusyMessage));
                    // Non-empty text turns IsBusy on and null or empty text turns it off, so an
                    // indicator bound to IsBusy follows the message.
                    IsBusy = !String.IsNullOrEmpty(value);
                }
            }
        }

        /// <summary>
        /// Gets if there is an error 
        /// </summary>
        public bool IsError => !string.IsNullOrEmpty(errorMessage);

        /// <summary>
        /// Error message to show on screen.
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                if (value?.Equals(errorMessage) != true)
                {
                    this.errorMessage = value;
                    OnPropertyChanged(nameof(ErrorMessage));
                    OnPropertyChanged(nameof(IsError));
                }
            }
        }

        /// <summary>
        /// Execute wrapped around the main operation to support busy message and error messages
        /// </summary>
        /// <param name="executeFunc">Function to execute</param>
        /// <param name="executeBusyMessage">Busy message for the function</param>
        protected async Task ExecuteAsync(Func<Task> executeFunc,
                                          string executeBusyMessage = "Please wait...",
                                          bool allowRetryOnException = true,
                                          string unexpectedErrorMessage = null)
        {
            try
            {
                this.ErrorMessage = null;
                this.BusyMessage = executeBusyMessage;

                // The command captures the same delegate and arguments for a full rerun; when
                // retry is disallowed, any earlier command is left in place.
                if (allowRetryOnException)
                    this.RetryExecuteCommand = new Command(async () => await this.ExecuteAsync(executeFunc, executeBusyMessage, allowRetryOnException, unexpectedErrorMessage));

                await executeFunc.Invoke();
            }
            catch (ApplicationException aex)
            {
                // An ApplicationException is shown with its own message and is not crash-reported;
                // any other exception is reported and shown with the caller's fallback text, or
                // the generic text if none was given.
                ErrorMessage = aex.Message;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                ErrorMessage = unexpectedErrorMessage ?? CoreUIResources.UnexpctedErrorMessage;
            }
            finally
            {
                // Runs after success and after a caught exception alike, so the view does not stay
                // busy; a nested ExecuteAsync clears the outer call's busy state as well.
                IsBusy = false;
                BusyMessage = "";
            }
        }
    }
}
