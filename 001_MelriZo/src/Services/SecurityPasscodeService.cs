/*
 * Decides when to show the security passcode popup, and shows it. PromptForSecurityPasscode reads
 * the time of the last prompt from device preferences under AppLastPromptKeyName and compares it
 * with the user's chosen frequency setting. It then either pushes the prompt page or calls back at
 * once with true. PromptForSecurityPasscodeForDecrypt always shows the page. Both hand the
 * callback and the preference key name to the page's view model and push the page on the main
 * thread.
 */
using System;
using System.Collections.Generic;
using MelriZo.Services.Interfaces;
using MelriZo.UI.SecurityPasscode;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;

namespace MelriZo.Services
{
    public class SecurityPasscodeService : ISecurityPasscodeService
    {
        private readonly IAppSettings appSettings;
        private readonly IUserDataService userDataService;
        private readonly IPopupNavigation popupNavigation;
        private readonly IAppAnalyticsService appAnalyticsService;
        private readonly INavigationService navigationService;

        /// <summary>
        /// These strings are the frequency choices, and they are also the values IsTimeToPrompt
        /// switches on, so a stored setting must match one of them exactly.
        /// </summary>
        public const string AlwaysPrompt = "Always";
        public const string EveryHour = "Every Hour";
        public const string Every6Hours = "Every 6 Hours";
        public const string Every12Hours = "Every 12 Hours";
        public const string Daily = "Daily";

        public const string AppLastPromptKeyName = "AppLastPromptSecurityPasscodeDateTime";

        public SecurityPasscodeService(
            IAppSettings appSettings,
            IUserDataService userDataService,
            IPopupNavigation popupNavigation,
            IAppAnalyticsService appAnalyticsService,
            INavigationService navigationService)
        {
            this.appSettings = appSettings;
            this.userDataService = userDataService;
            this.popupNavigation = popupNavigation;
            this.appAnalyticsService = appAnalyticsService;
            this.navigationService = navigationService;
        }

        /// <summary>
        /// There is no time check here: the popup is shown on every call. This callback takes a
        /// bool and a string and returns a Task.
        /// </summary>
        public void PromptForSecurityPasscodeForDecrypt(Func<bool, string, System.Threading.Tasks.Task> callback)
        {
            var vm = new SecurityPasscodePromptPageViewModel(
                appSettings,
                popupNavigation,
                userDataService,
                appAnalyticsService,
                navigationService,
                callback,
                AppLastPromptKeyName);

            // The push is queued on the main thread and not awaited, so this method returns before
            // the popup appears.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await popupNavigation.PushAsync(new SecurityPasscodePromptPage { BindingContext = vm }, true);
            });
        }

        public void PromptForSecurityPasscode(Action<bool> callback)
        {
            // With no stored time, the default DateTime.MinValue makes the elapsed time huge, so
            // the first call always prompts.
            var lastDateTime = Preferences.Get(AppLastPromptKeyName, DateTime.MinValue);
            if (IsTimeToPrompt(lastDateTime))
            {
                var vm = new SecurityPasscodePromptPageViewModel(
                    appSettings,
                    popupNavigation,
                    userDataService,
                    appAnalyticsService,
                    navigationService,
                    callback,
                    AppLastPromptKeyName);

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await popupNavigation.PushAsync(new SecurityPasscodePromptPage{BindingContext = vm}, true);
                });
            }
            else
            {
                // Inside the window, the callback runs at once on the caller's thread with true,
                // and no popup is shown.
                callback.Invoke(true);
            }
        }

        /// <summary>
        /// A new list is built on each read, so changes made to it are not kept.
        /// </summary>
        public static List<string> SecurityPasscodePromptFrequencyOptions => new List<string>
        {
            AlwaysPrompt, EveryHour, Every6Hours, Every12Hours, Daily
        };

        /// <summary>
        /// Elapsed time is measured from DateTime.Now. Example: with Every 6 Hours and a last
        /// prompt 5.5 hours ago, the check 5.5 &gt;= 6 is false, so no prompt is shown.
        /// </summary>
        private bool IsTimeToPrompt(DateTime lastPromptDateTime)
        {
            // did we prompt the user recently?
            double totalSeconds = DateTime.Now.Subtract(lastPromptDateTime).TotalSeconds;
            double totalHours = DateTime.Now.Subtract(lastPromptDateTime).TotalHours;

            bool isTimeToPromptUser;
            switch (appSettings.SecurityPasscodePromptFrequency)
            {
                case AlwaysPrompt:
                    // Even Always skips a prompt that comes less than 20 seconds after the last
                    // one; at 21 seconds it prompts again.
                    isTimeToPromptUser = totalSeconds > 20;
                    break;
                case EveryHour:
                    isTimeToPromptUser = totalHours >= 1;
                    break;
                case Every6Hours:
                    isTimeToPromptUser = totalHours >= 6;
                    break;
                case Every12Hours:
                    isTimeToPromptUser = totalHours >= 12;
                    break;
                case Daily:
                    isTimeToPromptUser = totalHours >= 24;
                    break;
                default:
                    // will always prompt user to check for abnormal condition, better than don't?
                    isTimeToPromptUser = true;
                    break;
            }

            return isTimeToPromptUser;
        }
    }
}
