/*
 * Registration payload linking a user to an agent through an app license id.
 */
namespace BelbeLor.Core.Data.Models.Users
{
    public class UserAgentRegistration
    {
        public string AgentId { get; set; }

        public string AppLicenseId { get; set; }
    }
}
