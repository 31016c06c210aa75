/*
 * A stored record, made up of its id, the category it belongs to and its list of field values.
 */
using MelriZo.Models.Enums;
using System.Collections.Generic;

namespace MelriZo.Models.Dtos
{
    public class Record
    {
        public string Id { get; set; }
        public CategoryId CategoryId { get; set; }
        public List<RecordField> Fields { get; set; }
    }
}
