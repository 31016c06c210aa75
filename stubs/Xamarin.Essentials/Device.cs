// Stands in for Xamarin.Essentials, which only throws off a phone: this machine answers as an Android phone that is online.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        private readonly string name;

        private DeviceIdiom(string name)
        {
            this.name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public bool Equals(DeviceIdiom other) => name == other.name;

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public enum DeviceType
    {
        Physical,
        Virtual
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        public static DeviceType DeviceType => DeviceType.Physical;
    }

    /// <summary>
    /// The app is the entry assembly: its name is the package name, its version the version string.
    /// </summary>
    public static class AppInfo
    {
        public static string PackageName => Assembly.GetEntryAssembly()?.GetName().Name;

        public static string VersionString => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0.0";
    }

    /// <summary>
    /// Keeps the versions the app has run as, in launch order, in the preferences.
    /// </summary>
    public static class VersionTracking
    {
        private const string SharedName = "versiontracking";
        private const string VersionsKey = "Versions";

        /// <summary>
        /// Unlike Xamarin.Essentials, which also records builds and first-launch flags, this stub
        /// keeps only the version list: with 1.0.0|1.1.0 stored, running as 1.2.0 appends it, while
        /// running as 1.1.0 changes nothing.
        /// </summary>
        public static void Track()
        {
            var versions = Preferences.Get(VersionsKey, string.Empty, SharedName)
                .Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (!versions.Contains(AppInfo.VersionString))
            {
                versions.Add(AppInfo.VersionString);
                Preferences.Set(VersionsKey, string.Join("|", versions), SharedName);
            }
        }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    public enum NetworkAccess
    {
        Unknown,
        Internet
    }

    public enum ConnectionProfile
    {
        WiFi,
        Ethernet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public NetworkAccess NetworkAccess { get; }
    }

    /// <summary>
    /// A wired connection that never drops, so ConnectivityChanged is never raised.
    /// </summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.Ethernet };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}
