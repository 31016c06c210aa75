/*
 * Identity provider link for a user, holding only the provider name.
 */
namespace BelbeLor.Core.Data.Models.Users
{
    public class IdentityConnection
    {
        public string Provider { get; set; }
    }
}
