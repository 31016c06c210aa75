using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelbeLor.Core.Interfaces
{
    /// <summary>
    /// Initialize must run before the other members so that logout handlers and biometrics are
    /// wired in.
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Call once, before any other member.
        /// </summary>
        void Initialize(IEnvironmentService environmentService, IEnumerable<ILogoutHandler> logoutHandlers, IBiometricService biometricService);
        Task CheckBearerAudienceChange();
        Task CheckLogin();
        bool IsAuthenticated { get; }
        Task<string> GetBearerToken();
        Task Logout();
    }

    /// <summary>
    /// Each registered handler clears its own state when the user logs out.
    /// AuthenticationServiceBase calls every registered handler in turn and tracks each failure
    /// instead of propagating it.
    /// </summary>
    public interface ILogoutHandler
    {
        Task Logout();
    }
}
