/*
 * Shows alerts on the application's main page and reports the user's answer through a callback
 * and, for confirmations, the returned task.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelbeLor.Core.Resources;
using Xamarin.Essentials;
using BelbeLor.Core.UI;
using BelbeLor.Core.UI.Interfaces;

namespace BelbeLor.Core.UI.Services
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// The callback runs after the alert closes and gets the returned value, true for the
        /// confirm button.
        /// </summary>
        public async Task<bool> ShowConfirmation(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback)
        {
            var result = await Application.Current.MainPage.DisplayAlert(title, message, buttonConfirmText, buttonCancelText);
            afterHideCallback?.Invoke(result);
            return result;
        }

        /// <summary>
        ///     Displays a message dialog.
        /// </summary>
        public async Task ShowMessage(string message, string title, Action afterHideCallback = null)
        {
            // Queued on the main thread, not awaited, so the returned task completes before the
            // dialog closes; act after dismissal in the callback.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(title, message, CoreResources.OK);
                afterHideCallback?.Invoke();
            });
            await Task.CompletedTask;
        }
    }
}
