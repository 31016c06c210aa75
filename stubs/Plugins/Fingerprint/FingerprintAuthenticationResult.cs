// Stands in for Plugin.Fingerprint, which is not served.
namespace Plugin.Fingerprint.Abstractions
{
    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; set; }

        public string ErrorMessage { get; set; }
    }
}
