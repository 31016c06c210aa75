/*
 * A regular-role YesNo field that can name a dependent sub-field.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models
{
    public class YesNoField : CategoryField
    {
        public YesNoField(FieldNameId fieldNameId, FieldNameId subFieldNameId) 
            : base(role: FieldRole.Regular, type: FieldType.YesNo, fieldNameId: fieldNameId)
        {
            // Only this constructor sets HasSubField. The single-argument constructor leaves it
            // false and leaves SubFieldNameId at the enum's default value.
            HasSubField = true;
            SubFieldNameId = subFieldNameId;
        }

        public YesNoField(FieldNameId fieldNameId)
           : base(role: FieldRole.Regular, type: FieldType.YesNo, fieldNameId: fieldNameId)
        { }

        public FieldNameId SubFieldNameId { get; set; }
        public bool HasSubField { get; set; }
    }
}
