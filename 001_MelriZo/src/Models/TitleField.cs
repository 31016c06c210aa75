/*
 * An Entry field given the Title role.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models
{
    public class TitleField : CategoryField
    {
        public TitleField(FieldNameId fieldNameId) : base(FieldRole.Title, FieldType.Entry, fieldNameId)
        { }
    }
}
