/*
 * Admin user attached to a sponsor, with an id, owner key, name and email.
 */
namespace BelbeLor.Core.Data.Models
{
    public class SponsorAdminUser
    {
        public string Id { get; set; }
        public string OwnerKey { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
