/*
 * Backs a print-options popup whose three include flags are bindable properties. Its OK command
 * closes the popup and navigates to the PDF viewer with options whose stream delegate calls the
 * print service. The lambda reads the flag fields only when it is invoked, so printing uses their
 * values at that moment, not at tap time.
 */
using System;
using System.Windows.Input;
using MelriZo.Services.Interfaces;
using MelriZo.UI.PdfViewer;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.PrintOptions
{
    public class PrintOptionsPageViewModel : BaseViewModel
    {
        #region fields

        private bool includePictures;
        private bool includePasswords;
        private bool includePdfFiles;
        
        #endregion

        #region ctor

        public PrintOptionsPageViewModel(IPrintFormsService printFormsService, INavigationService navigationService, IPopupNavigation popupNavigation)
        {
            this.OkCommand = new Command(async () =>
            {
                // No stream is created here. The print service runs only once something invokes
                // LoadPdfStream.
                var options = new PdfViewerOptions
                {
                    LoadPdfBusyMessage = "Creating printable document, please wait...",
                    LoadPdfErrorMessage = "An unexpected error occurred while creating printable document.",
                    LoadPdfStream = async () => await printFormsService.Print(this.includePictures, this.includePasswords, this.includePdfFiles),
                };
                // The popup's removal is awaited before navigation starts, so the viewer is pushed
                // only after the popup is gone.
                await popupNavigation.PopAsync(true);
                navigationService.Navigate<PdfViewerPageViewModel, PdfViewerOptions>(options);
            });
        }

        #endregion

        #region commands

        public ICommand OkCommand { get; }

        #endregion

        #region properties

        public bool IncludePictures
        {
            get => this.includePictures;
            set
            {
                // Change notification fires only on a real change. For example, setting true when
                // the flag is already true raises nothing.
                if (!value.Equals(this.includePictures))
                {
                    this.includePictures = value;
                    this.OnPropertyChanged();
                }
            }
        }
        
        public bool IncludePasswords
        {
            get => this.includePasswords;
            set
            {
                if (!value.Equals(this.includePasswords))
                {
                    this.includePasswords = value;
                    this.OnPropertyChanged();
                }
            }
        }
        
        public bool IncludePdfFiles
        {
            get => this.includePdfFiles;
            set
            {
                if (!value.Equals(this.includePdfFiles))
                {
                    this.includePdfFiles = value;
                    this.OnPropertyChanged();
                }
            }
        }
        #endregion
    }
    
}
