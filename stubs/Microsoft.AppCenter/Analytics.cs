// Stands in for App Center Analytics, which is not served: an event is written to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static Task<bool> IsEnabledAsync()
        {
            return Task.FromResult(true);
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("[Analytics] " + name + details);
        }
    }
}
