/*
 * Base SQLite row with a string primary key, cloud-sync, deleted and new flags, and a Json text
 * column.
 */
using SQLite;

namespace BelbeLor.Core.Data.Entities
{
    public class EntityBase
    {
        [PrimaryKey]
        public string Id { get; set; }

        public bool IsSyncedToCloud { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsNew { get; set; }

        public string Json { get; set; }
    }
}
