/*
 * An Editor-type field tagged with the SubTitle role instead of Regular.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models
{
    public class SubTitleField : CategoryField
    {
        public SubTitleField(FieldNameId fieldNameId)
            : base(role: FieldRole.SubTitle, type: FieldType.Editor, fieldNameId: fieldNameId)
        { }
    }
}
