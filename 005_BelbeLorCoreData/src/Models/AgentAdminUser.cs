/*
 * Plain data holder for an administrator of an agent: id, owner key, name and email.
 */
namespace BelbeLor.Core.Data.Models
{
    public class AgentAdminUser
    {
        public string Id { get; set; }
        public string OwnerKey { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }

    }
}
