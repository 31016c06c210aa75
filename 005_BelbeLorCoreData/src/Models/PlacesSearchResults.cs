/*
 * One place returned in the FindSponsors list: id, name, vicinity, registration flag, photo
 * reference, coordinates and rating.
 */
namespace BelbeLor.Core.Data.Models
{
    public class PlacesSearchResults
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Vicinity { get; set; }
        public bool IsRegistered { get; set; }
        public string PhotoReference { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Rating { get; set; }
    }
}
