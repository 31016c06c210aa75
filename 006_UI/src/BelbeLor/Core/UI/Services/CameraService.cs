/*
 * Lets the user either capture or pick a photo or video through the Media plugin, and returns the
 * chosen file as a MediaFile or null. GetPhoto and GetVideo show an action sheet only when the
 * device can capture, then hand off to the capture or pick method. Each of those checks two
 * permissions, requests both together if either is missing, and on refusal asks through the
 * injected dialog service whether to open the app settings. Initialize runs the plugin's own
 * setup.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using BelbeLor.Core.Resources;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.UI.Services
{
    /// <summary>
    /// Uses the Media Plugin to take and pick photos and videos.
    /// </summary>
    public partial class CameraService : ICameraService
    {
        private readonly ICoreAppSettings appSettings;
        private readonly IDialogService dialogService;

        public CameraService(ICoreAppSettings appSettings, IDialogService dialogService)
        {
            this.appSettings = appSettings;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// A null title falls back to the default resource text. The result is null when the user
        /// cancels or dismisses the sheet, since neither branch below matches, or when the chosen
        /// path returns null.
        /// </summary>
        public async Task<MediaFile> GetPhoto(string actionTitle)
        {
            if (actionTitle == null)
            {
                actionTitle = CoreUIResources.GetPhotoDefaultTitle;
            }

            // Preset to the pick option so that, on a device without a usable camera, no sheet is
            // shown and the flow goes straight to picking an existing photo.
            string action = CoreUIResources.SelectExistingPhoto;

            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                action = await Application.Current.MainPage
                    .DisplayActionSheet(actionTitle, CoreResources.Cancel, null,
                        CoreUIResources.TakeNewPhoto,
                        CoreUIResources.SelectExistingPhoto);
            }

            MediaFile image = null;

            // These checks compare against the same resource strings passed as button labels, so
            // labels and checks must stay in step.
            if (action == CoreUIResources.TakeNewPhoto)
            {
                image = await this.TakePhoto();
            }
            else if (action == CoreUIResources.SelectExistingPhoto)
            {
                image = await SelectExistingPhoto();
            }

            return image;
        }

        /// <summary>
        /// Allows the user to select/chose an image on their device
        /// </summary>
        public async Task<MediaFile> SelectExistingPhoto()
        {
            // Photos and Storage are both needed; each is checked first so the system prompt
            // appears only when something is not yet granted.
            var photosStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);
            var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

            if (photosStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
            {
                // Both permissions are requested in one call, even if only one was missing, and
                // the returned dictionary replaces both statuses.
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Photos, Permission.Storage);
                photosStatus = results[Permission.Photos];
                storageStatus = results[Permission.Storage];
            }

            if (photosStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
            {
                return await CrossMedia.Current.PickPhotoAsync();
            }

            // Reached on any refusal, including a denied request; choosing Settings passes true to
            // the callback, which opens the app's settings page. The result stays null either way.
            await dialogService.ShowConfirmation("Application does not have permission to select an existing photo. Do you want to open the application settings and enable this permission? ",
                "Permission Denied",
                "Settings",
                "Cancel",
                (response) =>
                {
                    if (response)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                });

            return null;
        }

        /// <summary>
        /// The same test GetPhoto uses to decide whether to show the action sheet.
        /// </summary>
        public bool CanTakePhoto => CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;

        public async Task<MediaFile> GetVideo(string actionTitle)
        {
            if (actionTitle == null)
            {
                actionTitle = CoreUIResources.GetVideoDefaultTitle;
            }

            // As in GetPhoto, defaults to picking so a device without video capture skips the
            // sheet.
            string action = CoreUIResources.SelectExistingVideo;

            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakeVideoSupported)
            {
                action = await Application.Current.MainPage
                    .DisplayActionSheet(actionTitle, CoreResources.Cancel, null,
                        CoreUIResources.RecordNewVideo,
                        CoreUIResources.SelectExistingVideo);
            }

            MediaFile video = null;

            // Cancel or a dismissed sheet matches neither branch and leaves video null.
            if (action == CoreUIResources.RecordNewVideo)
            {
                video = await this.RecordVideo();
            }
            else if (action == CoreUIResources.SelectExistingVideo)
            {
                video = await SelectExistingVideo();
            }

            return video;
        }

        public bool CanTakeVideo => CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakeVideoSupported;

        /// <summary>
        /// Returns null without any dialog when the device cannot capture photos; otherwise follows
        /// the same check, request and settings-prompt pattern as SelectExistingPhoto, with Camera
        /// in place of Photos.
        /// </summary>
        public async Task<MediaFile> TakePhoto()
        {
            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
            {
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                    cameraStatus = results[Permission.Camera];
                    storageStatus = results[Permission.Storage];
                }

                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                {
                    // The capture size comes from app settings, so the resolution of taken photos
                    // is set there rather than per call.
                    return await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        PhotoSize = this.appSettings.PhotoSize
                    });
                }

                await dialogService.ShowConfirmation("Application does not have permission to use your camera. Do you want to open the application settings and enable this permission? ",
                    "Permission Denied",
                    "Settings",
                    "Cancel",
                    (response) =>
                    {
                        if (response)
                        {
                            CrossPermissions.Current.OpenAppSettings();
                        }
                    });
            }

            // Shared exit for both an unusable camera and refused permissions.
            return null;
        }

        /// <summary>
        /// Awaits the Media plugin's setup; the capability flags read by the other methods come
        /// from that same plugin instance.
        /// </summary>
        public async Task Initialize()
        {
            await CrossMedia.Current.Initialize();
        }

        /// <summary>
        /// Video counterpart of SelectExistingPhoto, using the same Photos and Storage permissions
        /// and returning null on refusal.
        /// </summary>
        private async Task<MediaFile> SelectExistingVideo()
        {
            var photosStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);
            var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

            if (photosStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Photos, Permission.Storage);
                photosStatus = results[Permission.Photos];
                storageStatus = results[Permission.Storage];
            }

            if (photosStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
            {
                return await CrossMedia.Current.PickVideoAsync();
            }

            await dialogService.ShowConfirmation("Application does not have permission to select an existing photo. Do you want to open the application settings and enable this permission? ",
                "Permission Denied",
                "Settings",
                "Cancel",
                (response) =>
                {
                    if (response)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                });

            return null;
        }
    }
}
