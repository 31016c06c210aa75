/*
 * Integer-keyed SQLite row holding a Json string, without EntityBase's sync and delete flags.
 */
using SQLite;

namespace BelbeLor.Core.Data.Entities
{
    public class UserProfileEntity
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Json { get; set; }
    }
}
