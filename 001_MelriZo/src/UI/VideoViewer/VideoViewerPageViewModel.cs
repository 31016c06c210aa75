/*
 * Decrypts an encrypted video attachment into a separate file and exposes it as a bindable video
 * source. PageAppearing resolves the attachment path from Parameter, derives the decrypted file
 * name, decrypts into that file and then publishes VideoFile on the main thread. The page's
 * OnDisappearing calls DeleteDecryptedFile to remove the plain copy.
 */
using MelriZo.UX.VideoPlayer;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.VideoViewer
{
    public class VideoViewerPageViewModel : BasePageViewModel<string>, IPageEventsViewModel
    {
        #region fields and others

        private readonly ICryptoFileStorage fileStorage;
        private readonly ICryptographyService cryptographyService;
        private VideoSource videoFile;
        private string videoFilePath;
        private bool alreadyLoaded;

        #endregion fields and others

        public VideoViewerPageViewModel(ICryptoFileStorage fileStorage, Services.Interfaces.INavigationService navigationService, ICryptographyService cryptographyService)
        {
            this.fileStorage = fileStorage;
            this.cryptographyService = cryptographyService;
            BackCommand = navigationService.BackCommand;
            // Shares using Parameter, the same key that locates the encrypted attachment, not the
            // decrypted copy's path.
            ShareCommand = new Command(async () => await fileStorage.ShareFile(Parameter));
        }

        #region public methods

        /// <summary>
        /// videoFilePath is only assigned inside PageAppearing, so this deletes whatever file the
        /// last load decrypted into.
        /// </summary>
        public void DeleteDecryptedFile() => fileStorage.DeleteFile(videoFilePath);

        #endregion public methods

        #region properties

        public Command BackCommand { get; }
        public Command ShareCommand { get; }

        public VideoSource VideoFile
        {
            get => videoFile;
            set
            {
                if (value != videoFile)
                {
                    videoFile = value;
                    OnPropertyChanged(nameof(VideoFile));
                }
            }
        }

        #endregion properties

        public async Task PageAppearing()
        {
            if (alreadyLoaded is false)
            {
                // Set before the first await so that a repeated or overlapping PageAppearing call
                // skips decryption instead of decrypting again.
                alreadyLoaded = true;
                await ExecuteAsync(async () =>
                {
                    var encryptedVideo = fileStorage.GetAttachmentFilePath(Parameter);
                    videoFilePath = fileStorage.GetDecryptedFilename(encryptedVideo);
                    cryptographyService.DecryptFile(encryptedVideo, videoFilePath);
                    await Device.InvokeOnMainThreadAsync(() => VideoFile = new FileVideoSource { File = $"file://{videoFilePath}" });
                }, "Loading Video...");
            }
        }

        public async Task PageDisappearing() => await Task.CompletedTask;
    }
}
