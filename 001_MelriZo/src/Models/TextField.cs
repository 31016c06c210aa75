/*
 * A regular-role Editor field; it has the same type as SubTitleField but a different role.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models
{
    public class TextField : CategoryField
    {
        public TextField(FieldNameId fieldNameId)
            : base(role: FieldRole.Regular, type: FieldType.Editor, fieldNameId: fieldNameId)
        { }
    }
}
