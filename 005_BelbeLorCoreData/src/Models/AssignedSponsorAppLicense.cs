/*
 * Sponsor counterpart that holds a license id serialized by Json.NET as lowercase id.
 */
using Newtonsoft.Json;

namespace BelbeLor.Core.Data.Models
{
    public class AssignedSponsorAppLicense
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
    }
}
