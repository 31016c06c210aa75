/*
 * An Entry-type field whose role defaults to Regular but can be overridden by passing another
 * FieldRole.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models
{
    public class LineField : CategoryField
    {
        public LineField(FieldNameId fieldNameId, FieldRole role = FieldRole.Regular) 
            : base(role: role, type: FieldType.Entry, fieldNameId: fieldNameId)
        { }            
    }
}
