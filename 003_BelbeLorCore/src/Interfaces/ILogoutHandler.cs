using System.Threading.Tasks;

namespace BelbeLor.Core.Interfaces
{
    /// <summary>
    /// Each registered handler clears its own state when the user logs out.
    /// </summary>
    public interface ILogoutHandler
    {
        Task Logout();
    }
}
