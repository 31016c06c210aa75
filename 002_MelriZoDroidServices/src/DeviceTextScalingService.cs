/*
 * Registers this Android text scaling service with the Xamarin.Forms dependency service; it always
 * reports normal scaling.
 */
using MelriZo.Droid.Services;
using MelriZo.Services.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof (DeviceTextScalingService))]
namespace MelriZo.Droid.Services {
    internal class DeviceTextScalingService : IDeviceTextScalingService {
        public DeviceTextScaling GetTextScaling() {
            // No device setting is read, so every caller gets Normal.
            return DeviceTextScaling.Normal;
        }
    }
}
