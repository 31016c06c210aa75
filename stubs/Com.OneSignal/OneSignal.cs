// Stands in for the OneSignal SDK, which is not served: no push service is reached; the start settings, tags, e-mail and external user id are kept.
using System.Collections.Concurrent;
using System.Collections.Generic;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal
{
    public static class OneSignal
    {
        public static IOneSignal Current { get; } = new OneSignalImplementation();
    }

    public class OneSignalImplementation : IOneSignal
    {
        private readonly ConcurrentDictionary<string, string> tags = new ConcurrentDictionary<string, string>();

        public string AppId { get; private set; }

        public IReadOnlyDictionary<string, bool> Settings { get; private set; }

        public OSInFocusDisplayOption InFocusDisplaying { get; private set; }

        public bool IsRegisteredForPushNotifications { get; private set; }

        public IReadOnlyDictionary<string, string> Tags => tags;

        public string Email { get; private set; }

        public string ExternalUserId { get; private set; }

        public OneSignalBuilder StartInit(string appId)
        {
            return new OneSignalBuilder(this, appId);
        }

        internal void Start(string appId, Dictionary<string, bool> settings, OSInFocusDisplayOption inFocusDisplaying)
        {
            AppId = appId;
            Settings = settings;
            InFocusDisplaying = inFocusDisplaying;
        }

        /// <summary>
        /// Only sets a flag. The OneSignal SDK asks the operating system to register for push, and
        /// on iOS this prompts the user.
        /// </summary>
        public void RegisterForPushNotifications()
        {
            IsRegisteredForPushNotifications = true;
        }

        public void SendTag(string key, string value)
        {
            tags[key] = value;
        }

        public void SetEmail(string email)
        {
            Email = email;
        }

        public void SetExternalUserId(string externalId)
        {
            ExternalUserId = externalId;
        }

        public void LogoutEmail()
        {
            Email = null;
        }

        public void RemoveExternalUserId()
        {
            ExternalUserId = null;
        }
    }

    public class OneSignalBuilder
    {
        private readonly OneSignalImplementation oneSignal;
        private readonly string appId;
        private Dictionary<string, bool> settings = new Dictionary<string, bool>();
        private OSInFocusDisplayOption inFocusDisplaying;

        internal OneSignalBuilder(OneSignalImplementation oneSignal, string appId)
        {
            this.oneSignal = oneSignal;
            this.appId = appId;
        }

        /// <summary>
        /// The caller's dictionary is kept by reference, so changes the caller makes later still
        /// show in Settings.
        /// </summary>
        public OneSignalBuilder Settings(Dictionary<string, bool> settings)
        {
            this.settings = settings;
            return this;
        }

        public OneSignalBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            inFocusDisplaying = display;
            return this;
        }

        public void EndInit()
        {
            oneSignal.Start(appId, settings, inFocusDisplaying);
        }
    }
}

namespace Com.OneSignal.Abstractions
{
    public interface IOneSignal
    {
        OneSignalBuilder StartInit(string appId);

        void RegisterForPushNotifications();

        void SendTag(string key, string value);

        void SetEmail(string email);

        void SetExternalUserId(string externalId);

        void LogoutEmail();

        void RemoveExternalUserId();
    }

    public static class IOSSettings
    {
        public const string kOSSettingsKeyAutoPrompt = nameof(kOSSettingsKeyAutoPrompt);

        public const string kOSSettingsKeyInAppLaunchURL = nameof(kOSSettingsKeyInAppLaunchURL);
    }

    /// <summary>
    /// Only Notification is defined here. The SDK's enum also has None and InAppAlert.
    /// </summary>
    public enum OSInFocusDisplayOption
    {
        Notification
    }
}
