using System.Collections.Generic;

namespace MelriZo.Services.Interfaces
{
    /// <summary>
    /// Same LogEvent overloads as IAppAnalyticsService but with no user id, so the two can be
    /// called side by side with the same arguments.
    /// </summary>
    public interface IAttributionService
    {
        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        void LogEvent(string eventId);

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="paramName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        void LogEvent(string eventId, string paramName, string value);

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="parameters">The parameters.</param>
        void LogEvent(string eventId, IDictionary<string, string> parameters);
    }
}
