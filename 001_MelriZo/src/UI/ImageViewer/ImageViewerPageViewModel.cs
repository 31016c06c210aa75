/*
 * Decrypts a stored attachment into a separate file, shows it as an image, and offers sharing and
 * back navigation. On appearance, PageAppearing resolves the encrypted path from Parameter,
 * derives the decrypted path, decrypts, then sets Image on the main thread. The page later deletes
 * that file through the shared decryptedFilepath field.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using MelriZo.Resx;
using MelriZo.Services.Interfaces;
using Xamarin.Forms;
using BelbeLor.Core.Cryptography;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.ImageViewer
{
    public class ImageViewerPageViewModel : BasePageViewModel<string>, IPageEventsViewModel
    {
        private readonly ICryptoFileStorage fileStorage;
        private readonly ICryptographyService cryptographyService;

        public Command BackCommand { get; }
        public Command ShareCommand { get; }

        public ImageViewerPageViewModel(
            ICryptoFileStorage fileStorage,
            INavigationService navigationService,
            ICryptographyService cryptographyService)
        {
            this.fileStorage = fileStorage;
            this.cryptographyService = cryptographyService;

            BackCommand = navigationService.BackCommand;
            // Sharing passes Parameter, not the decrypted path; errors go to crash reporting
            // instead of reaching the UI.
            ShareCommand = new Command(async () =>
            {
                try
                {
                    await fileStorage.ShareFile(Parameter);
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            });
        }

        /// <summary>
        /// Set during loading and read by DeleteDecryptedFile, so a deletion before loading passes
        /// null.
        /// </summary>
        private string decryptedFilepath;
        private bool alreadyLoaded;
        private ImageSource image;
        public ImageSource Image
        {
            get
            {
                return image;
            }
            set
            {
                // Notifies only when the source changes, so repeated assignments don't rebind the
                // view.
                if (value != image)
                {
                    image = value;
                    OnPropertyChanged(nameof(Image));
                }
            }
        }

        public void DeleteDecryptedFile()
        {
            fileStorage.DeleteFile(decryptedFilepath);
        }

        public async Task PageAppearing()
        {
            if (!alreadyLoaded)
            {
                await ExecuteAsync(async () =>
                {
                    string encryptedFilepath = fileStorage.GetAttachmentFilePath(Parameter);
                    decryptedFilepath = fileStorage.GetDecryptedFilename(encryptedFilepath);

                    // Decryption must finish first, because the image source reads from the
                    // decrypted path.
                    cryptographyService.DecryptFile(encryptedFilepath, decryptedFilepath);

                    // The bound property drives the UI, so the assignment runs on the main thread.
                    await Device.InvokeOnMainThreadAsync(() =>
                    {
                        Image = ImageSource.FromFile(decryptedFilepath);
                    });
                }, "Loading photo...", true, AppResources.LoadImageError);
            }
        }

        public async Task PageDisappearing()
        {
            await Task.CompletedTask;
        }
    }
}
