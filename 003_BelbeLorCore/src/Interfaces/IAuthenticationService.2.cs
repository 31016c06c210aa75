using System.Threading.Tasks;
using System.Collections.Generic;

namespace BelbeLor.Core.Interfaces
{
    /// <summary>
    /// Initialize must run before the other members so that logout handlers and biometrics are
    /// wired in.
    /// </summary>
    public interface IAuthenticationService
    {
        Task CheckLogin();
        Task CheckBearerAudienceChange();
        Task<string> GetBearerToken();
        Task Logout();
        bool IsAuthenticated { get; }
        void Initialize(IEnvironmentService environmentService, IEnumerable<ILogoutHandler> logoutHandlers, IBiometricService biometricService);
    }
}
