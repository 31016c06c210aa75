/*
 * Forwards named events to App Center Analytics and is registered with the Xamarin.Forms
 * dependency service. The two shorter LogEvent overloads pass their data to the dictionary
 * overload. That overload discards every event until SetUserId has been awaited and App Center
 * reports analytics as enabled. The enabled flag is static, so all instances share it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Analytics;

[assembly: Xamarin.Forms.Dependency(typeof(MelriZo.Services.AppCenterAppAnalyticsService))]
namespace MelriZo.Services
{
    public class AppCenterAppAnalyticsService : IAppAnalyticsService
    {
        #region Fields
        private static string currentUserId;
        /// <summary>
        /// Starts false, so events logged before SetUserId finishes are dropped; only SetUserId
        /// refreshes it.
        /// </summary>
        private static bool isAnalyticServiceEnabled;
        #endregion

        #region Public
        public void LogEvent(string eventId)
        {
            LogEvent(eventId, null);
        }        
        
        public void LogEvent(string eventId, string paramName, string value)
        {
            // A null paramName makes this collection initializer throw ArgumentNullException
            // before anything is tracked.
            LogEvent(eventId, new Dictionary<string, string> { { paramName, value } });
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            if (!isAnalyticServiceEnabled)
            {
                return;
            }

            if (parameters == null)
            {
                Analytics.TrackEvent(eventId);
            }
            else
            {
                Analytics.TrackEvent(eventId, parameters);
            }
        }

        public async Task SetUserId(string userId)
        {
            currentUserId = userId;
            isAnalyticServiceEnabled = await Analytics.IsEnabledAsync();
        }
        #endregion
    }
}
