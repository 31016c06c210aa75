using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MelriZo.Services.Interfaces;
using Xamarin.Forms;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;
using MelriZo.UI.ImageViewer;
using MelriZo.UI.VideoViewer;
using Stream = System.IO.Stream;
using System.IO;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;

namespace MelriZo.UI.Edit.Attachments
{
    /// <summary>
    /// Holds one attachment for an attachment list. The constructor sets the kind flags and the tap
    /// action from Item.Type. Load then fills ThumbImage for images or PdfDocumentStream for PDFs,
    /// and CleanUp releases both.
    /// </summary>
    public class AttachmentItemViewModel : BaseViewModel
    {
        private readonly ICryptoFileStorage fileStorage;
        private readonly INavigationService navigationService;
        private bool isImage;
        private bool isVideo;
        private bool isFile;
        private string thumbFile;
        private bool isPdf;
        private Stream pdfDocumentStream;
        private ImageSource thumbImage;

        /// <summary>
        /// deleteItemFunc receives this instance, so the owner knows which entry to remove. An
        /// Item.Type outside Image, Video and File makes the constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public AttachmentItemViewModel(AttachmentItem item,
            ICryptoFileStorage fileStorage,
            INavigationService navigationService,
            Func<AttachmentItemViewModel, Task> deleteItemFunc)
        {
            this.fileStorage = fileStorage;
            this.navigationService = navigationService;
            Item = item;
            DeleteItemCommand = new Command(async () => { await deleteItemFunc(this); }) ;
            // An exception from ShareFile is caught here and reported to App Center Crashes.
            // Without the catch, it would escape an async lambda that nothing awaits.
            ItemShareCommand = new Command(async () =>
            {
                try
                {
                    await fileStorage.ShareFile(Item.Filename);
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            });
            switch (Item.Type)
            {
                case AttachmentItemType.Image:
                    IsImage = true;
                    ItemTappedCommand = new Command(() =>
                    {
                        navigationService.Navigate<ImageViewerPageViewModel, string>(Item.Filename, true);
                    });
                    break;
                // The video viewer opens only if the file exists at the path that
                // GetAttachmentFilePath builds for Item.Filename. If the file is missing, the tap
                // does nothing.
                case AttachmentItemType.Video:
                    ItemTappedCommand = new Command(() =>
                    {
                        var fileInfo = new FileInfo(fileStorage.GetAttachmentFilePath(Item.Filename));
                        if (fileInfo.Exists)
                            navigationService.Navigate<VideoViewerPageViewModel, string>(Item.Filename, true);
                    });
                    IsVideo = true;
                    break;
                case AttachmentItemType.File:
                    // PDFs are found by the extension of the user's file name, ignoring case. For
                    // example, "Scan.PDF" lowercases to "scan.pdf", so IsPdf is true and IsFile is
                    // false. "notes.txt" gives the reverse, so exactly one of the two flags is
                    // set.
                    IsPdf = Item.UserFilename.ToLower().EndsWith(".pdf");
                    IsFile = !IsPdf;
                    // For a non-image, non-video attachment, a tap runs the same command as
                    // sharing.
                    ItemTappedCommand = ItemShareCommand;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public ICommand ItemTappedCommand { get; }
        public ICommand DeleteItemCommand { get; }
        public ICommand ItemShareCommand { get; }
        public AttachmentItem Item { get; set; }

        public ImageSource ThumbImage
        {
            get => thumbImage;
            set
            {
                thumbImage = value;
                OnPropertyChanged(nameof(ThumbImage));
            }
        }

        public Stream PdfDocumentStream
        {
            get => pdfDocumentStream;
            set
            {
                pdfDocumentStream = value;
                OnPropertyChanged(nameof(PdfDocumentStream));
            }
        }

        /// <summary>
        /// Like the other kind flags, this raises PropertyChanged only when the value actually
        /// changes, so setting the same value again notifies no one.
        /// </summary>
        public bool IsImage
        {
            get => isImage;
            set
            {
                if (value.Equals(isImage)) return;
                isImage = value;
                OnPropertyChanged(nameof(IsImage));
            }
        }

        public bool IsPdf
        {
            get => isPdf;
            set
            {
                if (value.Equals(isPdf)) return;
                isPdf = value;
                OnPropertyChanged(nameof(IsPdf));
            }
        }

        public bool IsVideo
        {
            get => isVideo;
            set
            {
                if (value.Equals(isVideo)) return;
                isVideo = value;
                OnPropertyChanged(nameof(IsVideo));
            }
        }

        public bool IsFile
        {
            get => isFile;
            set
            {
                if (value.Equals(isFile)) return;
                isFile = value;
                OnPropertyChanged(nameof(IsFile));
            }
        }

        /// <summary>
        /// The stream is disposed before its reference is cleared, so the bound viewer loses it
        /// only after it is closed. A second call finds null for both properties and only raises
        /// the change notifications again.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                ThumbImage = null;
                PdfDocumentStream?.Dispose();

                PdfDocumentStream = null;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Relies on IsPdf, which the constructor has already set, to choose the PDF branch. Any
        /// exception is reported to Crashes rather than thrown to the caller.
        /// </summary>
        public async Task Load()
        {
            try
            {
                switch (Item.Type)
                {
                    case AttachmentItemType.Image:

                        // The thumbnail path is awaited first, and only the bound property
                        // assignment is sent to the main thread.
                        thumbFile = await fileStorage.GeneratedPictureThumbnail(Item.Filename);

                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            ThumbImage = ImageSource.FromFile(thumbFile);
                        });
                        break;
                    // This guarded case comes before the plain File case so that PDFs match it.
                    // Other files and videos load nothing and keep only their flags.
                    case AttachmentItemType.File when IsPdf:

                        try
                        {
                            var cryptoStream =
                                fileStorage.OpenReadStream(Item.Filename);

                            // The decrypted content is copied into memory so the PDF viewer gets a
                            // seekable stream that outlives the crypto stream, which is disposed
                            // right after the copy; the copy is rewound for the viewer to read.
                            var memoryStream = new MemoryStream();
                            await cryptoStream.CopyToAsync(memoryStream);
                            cryptoStream.Dispose();
                            memoryStream.Position = 0;

                            // The memory stream is set on the main thread, and from then on this
                            // view model owns it; CleanUp disposes it. If the copy fails, the
                            // stream is never assigned.
                            await Device.InvokeOnMainThreadAsync(() => { PdfDocumentStream = memoryStream; });
                        }
                        catch (Exception e)
                        {
                            Crashes.TrackError(e);
                        }

                        break;
                    case AttachmentItemType.File:
                    case AttachmentItemType.Video:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
    }
}
