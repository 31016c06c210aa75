/*
 * Abstract base for the fixed field definitions of a category. Subclasses set its role, type,
 * field name id and HTML flag once, through the constructor.
 */
using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;

namespace MelriZo.Models
{
    public abstract class CategoryField : ICategoryField
    {
        public FieldRole Role { get; }
        public FieldType Type { get; }
        public FieldNameId FieldNameId { get; }
        /// <summary>
        /// Always null for these definitions; of the types shown, only RecordField can carry a
        /// custom title.
        /// </summary>
        public string CustomFieldTitle => null;
        public bool IsHtml { get; }

        protected CategoryField(FieldRole role, FieldType type, FieldNameId fieldNameId, bool isHtml = false)
        {
            Role = role;
            Type = type;
            FieldNameId = fieldNameId;
            IsHtml = isHtml;
        }
    }
}
