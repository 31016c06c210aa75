namespace MelriZo.Services.Interfaces
{
    public interface IDeviceTextScalingService
    {
        /// <summary>
        /// Gets the text size the device is set to.
        /// </summary>
        DeviceTextScaling GetTextScaling();
    }
}
