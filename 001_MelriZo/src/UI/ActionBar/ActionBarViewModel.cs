/*
 * Drives an action bar with three buttons: audio help, a PDF help viewer and printing. The audio
 * help service publishes messages that set AudioHelpName. A play message also starts a 200 ms poll
 * that keeps AudioPlayStatus current until playback ends. The AudioPlayStatus setter derives the
 * button's visibility and icon, and the icon setter in turn raises the change for the image
 * source. Printing runs through PrintCommand, which turns away trial users and then calls the
 * replaceable PrintAction.
 */
using MelriZo.Services;
using MelriZo.Services.Interfaces;
using MelriZo.UI.PdfViewer;
using MelriZo.UI.PrintOptions;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.ActionBar
{
    public class ActionBarViewModel : BaseViewModel
    {
        private readonly IAppSettings appSettings;
        private readonly IAudioHelpService audioHelpService;
        private readonly IAppAnalyticsService appAnalyticsService;
        public ActionBarViewModel(IAppSettings appSettings, IAudioHelpService audioHelpService, INavigationService navigationService,
            IAppAnalyticsService appAnalyticsService, IPrintFormsService printFormsService, 
            IUserDataService userDataService,
            IDialogService dialogService, IPopupNavigation popupNavigation)
        {
            this.appSettings = appSettings;
            this.audioHelpService=audioHelpService;
            this.appAnalyticsService=appAnalyticsService;

            AudioHelpCommand = new Command(OnAudioHelp);                                   
            // On each play message the name is set first, which fetches the status only if the
            // name changed. The timer callback returns true while the status is Playing, so
            // polling repeats every 200 ms and stops after the first poll that returns any other
            // status. The assignment is sent to the main thread because it raises property change
            // notifications that drive the UI.
            MessagingCenter.Subscribe<IAudioHelpService, string>(this, "AudioHelpPlayed", (service, name) =>
            {
                AudioHelpName=name;
                Device.StartTimer(new TimeSpan(0, 0, 0, 0, 200), () =>
                {
                    AudioPlayStatus status = audioHelpService.GetAudioHelpPlayStatus(name);
                    Device.BeginInvokeOnMainThread(() => AudioPlayStatus=status);
                    return status==AudioPlayStatus.Playing;
                });

            });
            // This message only updates the name. It starts no polling, so the status is refreshed
            // only when the name differs from the current one.
            MessagingCenter.Subscribe<IAudioHelpService, string>(this, "AudioHelpAutoPlayStatusChecked", (service, name) =>
            {
                AudioHelpName=name;
            });

            HelpCommand=new Command(()=> {

                var options = new PdfViewerOptions()
                {
                    LoadPdfBusyMessage = "Loading help, please wait...",
                    LoadPdfErrorMessage = "An unexpected error occurred while loading help.",
                };
                // The lambda is stored and run later, so FormsHelpFilename is read when the PDF
                // loads, not when the command runs. The base URL comes from the MELRIZO_FILES_URL
                // environment variable when it is set, and otherwise from the default; the
                // filename follows after a slash.
                options.LoadPdfStream = async () => await options.LoadPdfFromUrl($"{Environment.GetEnvironmentVariable("MELRIZO_FILES_URL") ?? "https://files.example/public"}/{FormsHelpFilename}");
                appAnalyticsService.LogEvent("show_forms_help", "filename", FormsHelpFilename);
                navigationService.Navigate<PdfViewerPageViewModel, PdfViewerOptions>(options);

            });

            // The trial check happens here rather than inside PrintAction. A replacement
            // PrintAction therefore still cannot run for trial users.
            PrintCommand = new Command(()=> {

                // Do not display print options for trial user.
                if (userDataService.CurrentUser.IsTrial)
                {
                    dialogService.ShowMessage("Creating a PDF file of your information is not available for trial accounts.", "Not Available");
                    return;
                }

                PrintAction.Invoke();
            });
            
            // The default action creates a new options view model on every print and pushes its
            // popup on the main thread.
            PrintAction=() => {                

                var vm = new PrintOptionsPageViewModel(printFormsService, navigationService, popupNavigation);
                MainThread.BeginInvokeOnMainThread(async () => {
                    await popupNavigation.PushAsync(new PrintOptionsPage()
                    {
                        BindingContext=vm
                    });
                });
            };
        }

        public ICommand AudioHelpCommand { get; }
        public ICommand HelpCommand { get; }

        public ICommand PrintCommand { get; }

        public string FormsHelpFilename { get; set; }
                  
        public Action PrintAction { get; set; }
        private bool showAudioHelpButton;
        /// <summary>
        /// Changes are ignored while EnableAudioHelp is off, so the button keeps its current value,
        /// which starts as false.
        /// </summary>
        public bool ShowAudioHelpButton
        {
            get
            {
                return showAudioHelpButton;
            }
            set
            {
                if (appSettings.EnableAudioHelp && showAudioHelpButton != value)
                {
                    showAudioHelpButton = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The source is rebuilt on every read from the current icon name. The AudioHelpButtonIcon
        /// setter is what signals when it changes.
        /// </summary>
        public FontImageSource AudioHelpButtonImageSource => IconFontSetup.GetFontImageSource(AudioHelpButtonIcon, Color.White);
        public FontImageSource PrintButtonImageSource => IconFontSetup.GetFontImageSource("fas-print", Color.White);

        public FontImageSource HelpButtonImageSource => IconFontSetup.GetFontImageSource("fas-question", Color.White);

        private AudioPlayStatus audioPlayStatus;

        private string audioHelpButtonIcon;
        public string AudioHelpButtonIcon
        {
            get
            {
                return audioHelpButtonIcon;
            }
            set
            {
                if (audioHelpButtonIcon!=value)
                {
                    audioHelpButtonIcon=value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(AudioHelpButtonImageSource));
                }
            }
        }

        private string audioHelpName;
        public string AudioHelpName
        {
            get
            {
                return audioHelpName;
            }
            set
            {
                if (audioHelpName!=value)
                {
                    audioHelpName=value;
                    OnPropertyChanged();
                    AudioPlayStatus=audioHelpService.GetAudioHelpPlayStatus(value);
                }
            }
        }

        /// <summary>
        /// The setter raises change notifications even when the value is unchanged. For example,
        /// Playing shows the button with "mat-volume-up", DoNotAutoPlay shows it with
        /// "mat-volume-off", and NoAudio hides it and falls through to "mat-volume-mute".
        /// </summary>
        public AudioPlayStatus AudioPlayStatus
        {
            get
            {
                return audioPlayStatus;
            }
            set
            {
                audioPlayStatus = value;
                // The button is hidden only when there is no audio and shown for every other status.
                ShowAudioHelpButton=value!=AudioPlayStatus.NoAudio;
                AudioHelpButtonIcon=value switch
                {
                    AudioPlayStatus.DoNotAutoPlay => "mat-volume-off",
                    AudioPlayStatus.Playing => "mat-volume-up",
                    _=> "mat-volume-mute",
                };
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Toggles playback: it stops when the service reports playing and otherwise plays
        /// AudioHelpName. Both branches then re-read the status so the icon matches the result. Any
        /// exception is reported to App Center Crashes and swallowed, so the command never throws
        /// into the UI.
        /// </summary>
        private void OnAudioHelp()
        {
            try
            {
                if(audioHelpService.IsPlaying())
                {
                    appAnalyticsService.LogEvent("audio_help_stop", "Name", AudioHelpName);
                    audioHelpService.Stop(true);
                }
                else
                {
                    appAnalyticsService.LogEvent("audio_help_play", "Name", AudioHelpName);
                    audioHelpService.PlayAudio(AudioHelpName);
                }
                AudioPlayStatus = audioHelpService.GetAudioHelpPlayStatus(AudioHelpName);
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
