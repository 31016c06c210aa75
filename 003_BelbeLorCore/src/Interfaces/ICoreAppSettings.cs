/*
 * Persisted per-user app settings: sync timestamps, agent and sponsor names, biometric and
 * attachment choices, and the photo size used for captured images.
 */
using Plugin.Media.Abstractions;

namespace BelbeLor.Core.Interfaces
{
    public interface ICoreAppSettings
    {
        int MaxRetries { get; }

        long LastPullTimestamp { get; set; }

        long LastAgentPullTimestamp { get; set; }

        string AgentName { get; set; }

        string SponsorName { get; set; }

        bool HaveAskedBiometricAuthentication { get; set; }

        bool EnableBiometricAuthentication { get; set; }

        bool EnableAttachmentsOnWifi { get; set; }

        PhotoSize PhotoSize { get; set; }
    }
}
