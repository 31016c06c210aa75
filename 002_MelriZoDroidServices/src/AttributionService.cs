/*
 * Each overload comes down to the dictionary version, which writes one line to the console
 * prefixed with "[Attribution]". Parameters are appended as key=value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelriZo.Droid.Services;
using MelriZo.Services.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof (AttributionService))]
namespace MelriZo.Droid.Services {
    /// <summary>
    /// Records the install-attribution events in the device log.
    /// </summary>
    internal class AttributionService : IAttributionService {
        public void LogEvent(string eventId) {
            // A null dictionary means no parameter text at all.
            LogEvent(eventId, null);
        }

        public void LogEvent(string eventId, string paramName, string value) {
            // A null paramName makes the dictionary initializer throw.
            LogEvent(eventId, new Dictionary<string, string> { { paramName, value } });
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters) {
            // For {a=1, b=2} this gives " a=1, b=2". Null parameters give an empty suffix.
            var details = parameters == null ? string.Empty : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("[Attribution] " + eventId + details);
        }
    }
}
