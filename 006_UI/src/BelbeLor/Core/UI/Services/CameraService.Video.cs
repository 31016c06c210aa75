/*
 * Records a new video with the Media plugin once both the camera and storage permissions are
 * granted, asking for them only when either one is missing. If either is still refused after
 * asking, it offers to open the app settings through dialogService and returns null. It also
 * returns null, with no prompt at all, when CanTakeVideo is false.
 */
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace BelbeLor.Core.UI.Services
{
    public partial class CameraService
    {
        /// <summary>
        /// Returns null with no prompt when there is no camera or video capture. Otherwise it needs
        /// Camera and Storage, as TakePhoto does.
        /// </summary>
        public async Task<MediaFile> RecordVideo()
        {
            if (CanTakeVideo)
            {
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                {
                    // Both permissions are requested together, even when one is already granted,
                    // and the answers replace both statuses.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                    cameraStatus = results[Permission.Camera];
                    storageStatus = results[Permission.Storage];
                }

                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                {
                    return await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions());
                }

                // The dialog is awaited, but the method returns null whatever the user answers. A
                // user who enables the permission in settings has to start recording again.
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

            return null;
        }
    }
}
