namespace MelriZo.Services.Interfaces
{
    /// <summary>
    /// The text size the device is set to.
    /// </summary>
    public enum DeviceTextScaling
    {
        Normal
    }
}
