using Microsoft.AppCenter.Crashes;
using System;
using System.IO;
using System.Threading.Tasks;
using MelriZo.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.PdfViewer
{
    /// <summary>
    /// Page view model whose navigation parameter says how to load the PDF; it loads the document
    /// once, when the page first appears, and shares it as a file.
    /// </summary>
    public class PdfViewerPageViewModel : BasePageViewModel<PdfViewerOptions>, IPageEventsViewModel
    {
        private const string ShareFilename = "Document.pdf";

        private readonly IFileStorage fileStorage;
        private bool alreadyLoaded;
        private Stream pdfDocumentStream;

        public Command BackCommand { get; }
        public Command ShareCommand { get; }

        public PdfViewerPageViewModel(IFileStorage fileStorage, INavigationService navigationService)
        {
            this.fileStorage = fileStorage;

            BackCommand = navigationService.BackCommand;
            ShareCommand = new Command(async () =>
            {
                try
                {
                    await ShareDocument();
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            });
        }

        public Stream PdfDocumentStream
        {
            get
            {
                return pdfDocumentStream;
            }
            set
            {
                if (value != pdfDocumentStream)
                {
                    pdfDocumentStream = value;
                    OnPropertyChanged(nameof(PdfDocumentStream));
                }
            }
        }

        public async Task PageAppearing()
        {
            // The page appears again after the share sheet closes; the document is loaded only
            // once, and a failed load is repeated through the retry command.
            if (!alreadyLoaded)
            {
                alreadyLoaded = true;
                await ExecuteAsync(async () =>
                {
                    var stream = await Parameter.LoadPdfStream();
                    // A failed download gives no stream; the error is shown as the caller's
                    // message.
                    if (stream == null)
                    {
                        throw new ApplicationException(Parameter.LoadPdfErrorMessage);
                    }

                    // A downloaded stream is left at its end, so it is rewound before the viewer
                    // reads it.
                    stream.Position = 0;
                    PdfDocumentStream = stream;
                }, Parameter.LoadPdfBusyMessage, true, Parameter.LoadPdfErrorMessage);
            }
        }

        public async Task PageDisappearing()
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Writes the loaded document to the cache folder and hands that file to the platform's
        /// share sheet. Nothing is shared before a document has loaded.
        /// </summary>
        private async Task ShareDocument()
        {
            if (PdfDocumentStream == null)
            {
                return;
            }

            using (var memoryStream = new MemoryStream())
            {
                PdfDocumentStream.Position = 0;
                await PdfDocumentStream.CopyToAsync(memoryStream);
                PdfDocumentStream.Position = 0;

                var filePath = fileStorage.SaveCache(ShareFilename, memoryStream);
                if (filePath == null)
                {
                    return;
                }

                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = ShareFilename,
                    File = new ShareFile(filePath)
                });
            }
        }
    }
}
