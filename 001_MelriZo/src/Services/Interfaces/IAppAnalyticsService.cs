using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    /// <summary>
    /// Three LogEvent overloads let callers send no parameters, one name/value pair, or a
    /// dictionary.
    /// </summary>
    public interface IAppAnalyticsService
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

        /// <summary>
        /// Sets the user identifier.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        Task SetUserId(string userId);
    }
}
