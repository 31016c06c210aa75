/*
 * Location model whose ids start with location-, with name, address, a geo-location string and a
 * photo file name. Its Rooms list starts empty rather than null.
 */
using System.Collections.Generic;

namespace BelbeLor.Core.Data.Models.Locations
{
    public class Location : ModelBase
    {
        public Location() : base("location-")
        {
            Rooms = new List<Room>();
        }

        public string Name { get; set; }

        public string Address { get; set; }

        public string GeoLocation { get; set; }

        public IList<Room> Rooms { get; set; }

        public string PhotoFileName { get; set; }
    }
}
