// Stands in for Plugin.Fingerprint, which is not served: a phone without a biometric sensor.
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new FingerprintImplementation();
    }

    public class FingerprintImplementation : IFingerprint
    {
        public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication)
        {
            // Every call reports NoSensor, whatever the argument, so AuthenticateAsync never
            // succeeds here.
            return Task.FromResult(FingerprintAvailability.NoSensor);
        }

        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
        {
            var availability = await GetAvailabilityAsync(authRequestConfig.AllowAlternativeAuthentication);
            return new FingerprintAuthenticationResult
            {
                Authenticated = false,
                ErrorMessage = $"{authRequestConfig.Title}: no biometric authentication on this device ({availability})."
            };
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAvailability
    {
        Available,
        NoSensor
    }

    public interface IFingerprint
    {
        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication);

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig);
    }

    public class AuthenticationRequestConfiguration
    {
        /// <summary>
        /// The reason is dropped; the plugin's configuration keeps it as a property.
        /// </summary>
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
        }

        public string Title { get; }

        public bool AllowAlternativeAuthentication { get; set; }
    }
}
