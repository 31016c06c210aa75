/*
 * A regular-role field of type Password, built from only a field name id.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models
{
    public class PasswordField : CategoryField
    {
        public PasswordField(FieldNameId fieldNameId)
            : base(role: FieldRole.Regular, type: FieldType.Password, fieldNameId: fieldNameId)
        { }
    }
}
