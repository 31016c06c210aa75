using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface ISponsorRegistrationService
    {
        /// <summary>
        /// Gets the registration session identifier.
        /// </summary>
        /// <value>
        /// The registration session identifier.
        /// </value>
        string RegistrationSessionId { get; }

        /// <summary>
        /// Captures the user identifier.
        /// </summary>
        /// <returns></returns>
        Task CaptureUserId();

        /// <summary>
        /// Ends the registration.
        /// </summary>
        /// <returns></returns>
        Task EndRegistration();

        /// <summary>
        /// Processes the user identifier registration.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        Task ProcessUserIdRegistration(string userId);

        /// <summary>
        /// Gets a value indicating whether [license created].
        /// </summary>
        /// <value>
        /// <c>true</c> if [license created]; otherwise, <c>false</c>.
        /// </value>
        bool LicenseCreated { get; }

        /// <summary>
        /// Adds the pending application license.
        /// </summary>
        /// <returns></returns>
        Task<bool> AddPendingAppLicense();
    }
}
