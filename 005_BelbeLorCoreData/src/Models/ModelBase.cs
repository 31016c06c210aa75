/*
 * Base model that assigns an id at construction: the optional prefix plus a GUID in N format, 32
 * hex digits without dashes. IsNew is true while OwnerKey is null.
 */
using System;

namespace BelbeLor.Core.Data.Models
{
    public class ModelBase
    {
        public ModelBase(string idPrefix = null)
        {
            Id = $"{idPrefix ?? ""}{Guid.NewGuid():N}";
        }

        public string Id { get; set; }

        public long Timestamp { get; set; }

        public string OwnerKey { get; set; }

        public bool IsNew => OwnerKey == null;

        public bool IsDeleted { get; set; }
    }
}
