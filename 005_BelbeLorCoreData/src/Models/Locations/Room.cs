/*
 * Room inside a location; GetFullId combines it with the location id, so location id loc1 and Id 3
 * give loc1-room-3.
 */
namespace BelbeLor.Core.Data.Models.Locations
{
    public class Room
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string PhotoFileName { get; set; }

        public string GetFullId(string locationId)
        {
            return $"{locationId}-room-{Id}";
        }
    }
}
