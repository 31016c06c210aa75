/*
 * One agent hit from a places search: id, name, vicinity, coordinates, rating, photo reference,
 * and the IsI4UAgent flag.
 */
namespace BelbeLor.Core.Data.Models
{
    public class AgentSearchResult
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Vicinity { get; set; }
        public bool IsI4UAgent { get; set; }
        public string PhotoReference { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Rating { get; set; }
    }
}
