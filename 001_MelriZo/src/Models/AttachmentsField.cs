/*
 * A field with the regular role and the Attachments type, built from only a field name id.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models
{
    public class AttachmentsField : CategoryField
    {
        public AttachmentsField(FieldNameId fieldNameId)
            : base(role: FieldRole.Regular, type: FieldType.Attachments, fieldNameId: fieldNameId)
        { }
    }
}
