/*
 * A regular-role field of type ReadOnlyLabel, built from only a field name id.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models
{
    public class LabelField : CategoryField
    {
        public LabelField(FieldNameId fieldNameId)
            : base(role: FieldRole.Regular, type: FieldType.ReadOnlyLabel, fieldNameId: fieldNameId)
        { }
    }
}
