/*
 * Wraps a license id that Json.NET serializes under the lowercase key id.
 */
using Newtonsoft.Json;

namespace BelbeLor.Core.Data.Models
{
    public class AssignedAgentAppLicense
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
    }
}
