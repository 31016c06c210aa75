/*
 * Shows a full-screen camera scanner that reads only QR codes, with an overlay and a toolbar, and
 * passes each decoded text to the bound view model. A scan event is moved to the main thread.
 * OnScanResults then stops analysis, plays a beep and awaits the view model's ProcessScan. The
 * bound CustomScanPageViewModel supplies the dialog service and the toolbar's back command. The
 * camera runs only while the page is on screen. Errors are reported to App Center Crashes and
 * shown to the user as a dialog.
 */
using MelriZo.Resx;
using Microsoft.AppCenter.Crashes;
using Plugin.SimpleAudioPlayer;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core;
using BelbeLor.Core.UI;
using BelbeLor.Core.UI.Interfaces;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace MelriZo.UI.Scan
{
    public class CustomScanPage : ContentPage
    {
        /// <summary>
        /// Assigned through Assign(out) while the layout is built; the overlay's flash button, the
        /// lifecycle overrides and OnScanResults all use it.
        /// </summary>
        readonly ZXingScannerView zxing;

        ToolbarView toolbar;

        /// <summary>
        /// Null when the binding context is not a CustomScanPageViewModel, which is why
        /// OnBindingContextChanged uses a null-conditional access.
        /// </summary>
        CustomScanPageViewModel ViewModel =>
                this.BindingContext as CustomScanPageViewModel;

        public CustomScanPage()
        {
            try
            {
                this.Content = new StackLayout
                {
                    Children =
                    {
                        new ToolbarView { Text = "Scan Sponsor Code" }
                        .Assign(out toolbar),

                        new Grid
                        {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                new ZXingScannerView
                                {
                                    // The Options below restrict decoding to
                                    // BarcodeFormat.QR_CODE, so other barcode types produce no
                                    // OnScanResult event.
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    AutomationId = "zxingScannerView",
                                    Options =
                                    {
                                        PossibleFormats = new System.Collections.Generic.List<BarcodeFormat> { BarcodeFormat.QR_CODE }
                                    }
                                }
                                .Assign(out zxing)
                                .Invoke(view =>
                                {
                                    // The result is handed to the main thread because
                                    // OnScanResults changes the scanner view and may show dialogs.
                                    view.OnScanResult += (Result result) =>
                                    {
                                        MainThread.BeginInvokeOnMainThread(async () => await OnScanResults(result));
                                    };
                                }),

                                new ZXingDefaultOverlay
                                {
                                    TopText = "Point phone at sponsor QR Code",
                                    BottomText = "Scanning will happen automatically",
                                    ShowFlashButton = zxing.HasTorch,
                                    AutomationId = "zxingDefaultOverlay"
                                }
                                .Invoke(view =>
                                {
                                    // The overlay comes after the scanner in the initializer, so
                                    // zxing is already assigned when HasTorch is read for
                                    // ShowFlashButton; each tap flips the current torch state.
                                    view.FlashButtonClicked += (sender, e) =>
                                    {
                                        zxing.IsTorchOn = !zxing.IsTorchOn;
                                    };
                                })
                            },
                        },
                    },
                };
            }
            catch (Exception ex)
            {
                // If building the layout throws, the error is logged and the page keeps no
                // content; the message is shown from a background task, so the constructor does
                // not wait for it.
                Crashes.TrackError(ex);
                Task.Run(async () =>
                {
                    await DialogService.ShowMessage(AppResources.LoadQRScannerError, CoreUIResources.ApplicationErrorTitle);
                });
            }
        }

        /// <summary>
        /// Resolved from the binding context on every access, so it is null until a
        /// CustomScanPageViewModel is bound.
        /// </summary>
        IDialogService DialogService =>
            (this.BindingContext as CustomScanPageViewModel)?.DialogService;

        async Task OnScanResults(Result result)
        {
            try
            {
                // Analysis stops before the view model pops the page, so more frames cannot raise
                // further results; nothing in this page turns analysis back on.
                zxing.IsAnalyzing = false;
                PlayBeepSound();
                await ViewModel.ProcessScan(result.Text);
            }
            catch (ApplicationException applicationException)
            {
                // ApplicationException messages are shown to the user as they are; any other
                // exception is logged and replaced by the generic ScanResultsError text.
                await DialogService.ShowMessage(applicationException.Message, CoreUIResources.ApplicationErrorTitle);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await DialogService.ShowMessage(AppResources.ScanResultsError, CoreUIResources.ApplicationErrorTitle);
            }
        }

        /// <summary>
        /// Loads beep.mp3 from the assembly that holds ApplicationConstants and plays it through
        /// the shared player; failures are only logged, so a missing sound never stops the scan
        /// from being processed.
        /// </summary>
        static void PlayBeepSound()
        {
            try
            {
                var assembly = typeof(ApplicationConstants).GetTypeInfo().Assembly;
                var embeddedAudioResource = assembly.GetManifestResourceStream("BelbeLor.Core.Resources.beep.mp3");
                var player = CrossSimpleAudioPlayer.Current;
                player.Load(embeddedAudioResource);
                player.Play();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Scanning is tied to visibility: it starts each time the page appears and stops in
            // OnDisappearing before the base call.
            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            zxing.IsScanning = false;
            base.OnDisappearing();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Rebinds the toolbar's back button whenever the context changes; it becomes null if
            // the new context is not this view model.
            toolbar.BackCommand = ViewModel?.BackCommand;
        }
    }
}
