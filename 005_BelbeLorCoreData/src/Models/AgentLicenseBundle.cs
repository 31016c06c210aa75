/*
 * Plain data holder for one batch of licences: its quantity, a comment, and who added and last
 * changed it and when.
 */
namespace BelbeLor.Core.Data.Models
{
    /// <summary>
    /// A batch of licences.
    /// </summary>
    public class AgentLicenseBundle
    {
        public string Id { get; set; }
        public long AddedDateTime { get; set; }
        public long ModifiedDateTime { get; set; }
        public int Quantity { get; set; }
        public string AddedByUser { get; set; }
        public string AddedByUserEmail { get; set; }
        public string ModifiedByUser { get; set; }
        public string ModifiedByUserEmail { get; set; }
        public string Comment { get; set; }
    }
}
