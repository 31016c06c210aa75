/*
 * Data model for an agent: contact details, photo references, licence count, admin limit and the
 * list of licence bundles. The constructor passes the agent- prefix to ModelBase, and
 * UserDataService matches ids that start with that same text.
 */
using System.Collections.Generic;

namespace BelbeLor.Core.Data.Models
{
    public class Agent : ModelBase
    {
        public Agent() : base("agent-")
        {

        }
        public string GooglePlaceId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string CompanyPhotoReference { get; set; }
        public string PhotoFileName { get; set; }

        public int LicenseCount { get; set; }
        public int MaxNumberOfAdmins { get; set; }

        public List<AgentLicenseBundle> LicenseBundles { get; set; }
    }
}
