/*
 * Describes one form field: its role, input type, name id and custom title.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models.Interfaces
{
    public interface ICategoryField
    {
        FieldRole Role { get; }
        FieldType Type { get; }

        FieldNameId FieldNameId { get; }

        string CustomFieldTitle { get; }
    }
}
