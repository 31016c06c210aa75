/*
 * A field inside a record. Unlike CategoryField, every property is settable, and it also carries
 * IsDefault, a custom title and the entered Value.
 */
using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;

namespace MelriZo.Models.Dtos
{
    public class RecordField : ICategoryField
    {
        public FieldRole Role { get; set; }
        public FieldType Type { get; set; }
        public bool IsDefault { get; set; }
        public FieldNameId FieldNameId { get; set; }
        public string CustomFieldTitle { get; set; }
        public string Value { get; set; }
        public bool IsHtml { get; set; }
    }
}
