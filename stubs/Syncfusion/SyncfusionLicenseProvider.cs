// Stands in for Syncfusion.Licensing, which is not served: the key is kept and no licence is ever reported.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string licenseKey;

        public static void RegisterLicense(string key)
        {
            licenseKey = key;
        }
    }
}
