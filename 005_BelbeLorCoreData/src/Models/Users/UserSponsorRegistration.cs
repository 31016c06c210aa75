/*
 * Registration payload linking a user to a sponsor through an app license id.
 */
namespace BelbeLor.Core.Data.Models.Users
{
    public class UserSponsorRegistration
    {
        public string SponsorId { get; set; }

        public string AppLicenseId { get; set; }
    }
}
