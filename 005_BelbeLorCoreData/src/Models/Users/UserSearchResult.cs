/*
 * User search hit with an id, name, email and linked identity providers.
 */
using System.Collections.Generic;

namespace BelbeLor.Core.Data.Models.Users
{
    public class UserSearchResult
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public IList<IdentityConnection> Identities { get; set; }
    }
}
