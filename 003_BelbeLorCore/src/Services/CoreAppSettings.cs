/*
 * Stores app settings in Xamarin.Essentials Preferences under a sharing name supplied by the
 * caller. Every property reads and writes that store directly, so values persist across launches
 * and nothing is cached. As a logout handler, it wipes that store, the default preference store
 * and all of SecureStorage.
 */
using Plugin.Media.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Services
{
    public class CoreAppSettings : ICoreAppSettings, ILogoutHandler
    {
        /// <summary>
        /// All keys are scoped to this preference sharing name, so two instances with different
        /// names keep separate values.
        /// </summary>
        protected string SharedKeyName;

        public CoreAppSettings(string sharedKeyName)
        {
            SharedKeyName = sharedKeyName;
        }

        /// <summary>
        /// This is a fixed value and is not stored in preferences.
        /// </summary>
        public int MaxRetries => 4;

        /// <summary>
        /// Time stamp for last data sync up.
        /// </summary>
        public long LastPullTimestamp
        {
            // Reads 0 until a timestamp has been saved.
            get { return Preferences.Get("LastPullTimestamp", 0L, SharedKeyName); }
            set { Preferences.Set("LastPullTimestamp", value, SharedKeyName); }
        }

        /// <summary>
        /// Time stamp for last data sync up.
        /// </summary>
        public long LastAgentPullTimestamp
        {
            // This is separate from LastPullTimestamp under its own key and also reads 0 until it
            // is set.
            get { return Preferences.Get("LastAgentPullTimestamp", 0L, SharedKeyName); }
            set { Preferences.Set("LastAgentPullTimestamp", value, SharedKeyName); }
        }

        /// <summary>
        /// AgentName
        /// </summary>
        public string AgentName
        {
            // Reads an empty string, not null, until a name is saved.
            get { return Preferences.Get("AgentName", string.Empty, SharedKeyName); }
            set { Preferences.Set("AgentName", value, SharedKeyName); }
        }

        /// <summary>
        /// SponsorName
        /// </summary>
        public string SponsorName
        {
            // Reads an empty string until a sponsor name is saved.
            get { return Preferences.Get("SponsorName", string.Empty, SharedKeyName); }
            set { Preferences.Set("SponsorName", value, SharedKeyName); }
        }

        /// <summary>
        /// HaveAskedBiometricAuthentication
        /// </summary>
        public bool HaveAskedBiometricAuthentication
        {
            // Reads false until set, so a fresh install counts as never asked.
            get { return Preferences.Get("HaveAskedBiometricAuthentication", false, SharedKeyName); }
            set { Preferences.Set("HaveAskedBiometricAuthentication", value, SharedKeyName); }
        }

        /// <summary>
        /// EnableBiometricAuthentication
        /// </summary>
        public bool EnableBiometricAuthentication
        {
            // Biometric authentication stays off until the user enables it.
            get { return Preferences.Get("EnableBiometricAuthentication", false, SharedKeyName); }
            set { Preferences.Set("EnableBiometricAuthentication", value, SharedKeyName); }
        }

        /// <summary>
        /// EnableAttachmentsOnWifi
        /// </summary>
        public bool EnableAttachmentsOnWifi
        {
            // Reads false until the user turns it on.
            get { return Preferences.Get("EnableAttachmentsOnWifi", false, SharedKeyName); }
            set { Preferences.Set("EnableAttachmentsOnWifi", value, SharedKeyName); }
        }

        /// <summary>
        /// Save the image size from settings
        /// </summary>
        public PhotoSize PhotoSize
        {
            get
            {
                // The size is stored as an integer code, and 3 is the fallback when nothing is
                // stored. Codes 1 and 2 map to Small and Medium, and anything else, such as 3 or
                // 7, reads as Large.
                var size = Preferences.Get("PhotoSize", 3, SharedKeyName);
                switch (size)
                {
                    case 1:
                        return PhotoSize.Small;
                    case 2:
                        return PhotoSize.Medium;
                    default:
                        return PhotoSize.Large;
                }
            }
            set
            {
                // Any PhotoSize other than Small or Medium is saved as 3, so it reads back as
                // Large.
                switch (value)
                {
                    case PhotoSize.Small:
                        Preferences.Set("PhotoSize", 1, SharedKeyName);
                        break;
                    case PhotoSize.Medium:
                        Preferences.Set("PhotoSize", 2, SharedKeyName);
                        break;
                    default:
                        Preferences.Set("PhotoSize", 3, SharedKeyName);
                        break;
                }
            }
        }

        public async Task Logout()
        {
            // Clears the default preference store as well as this instance's shared store.
            Preferences.Clear();
            Preferences.Clear(SharedKeyName);
            // Removes every SecureStorage entry, including the keys AuthenticationServiceBase
            // saves tokens and the audience under.
            SecureStorage.RemoveAll();
            // All the work above is synchronous, and awaiting a completed task only satisfies the
            // Task signature.
            await Task.CompletedTask;
        }
    }
}
