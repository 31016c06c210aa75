/*
 * Limits and switches for a subscription: maximum locations, maximum pictures per contents, app
 * enabled, and printing.
 */
namespace BelbeLor.Core.Data.Models.Users
{
    public class SubscriptionFeatures
    {
        public int MaxLocations { get; set; }

        public int MaxPicturesPerContents { get; set; }

        public bool AppEnabled { get; set; }

        public bool CanPrint { get; set; }
    }
}
