/*
 * A field of type List that offers a set of string options.
 */
using MelriZo.Models.Enums;
using System.Collections.Generic;

namespace MelriZo.Models
{
    public class ListField : CategoryField
    {
        public ListField(FieldNameId fieldNameId, string[] listOptions, FieldRole role = FieldRole.Regular) 
            : base(role: role, type: FieldType.List, fieldNameId: fieldNameId)
        { 
            // Copies the given options into a new list, so later changes to the passed array do
            // not affect ListOptions; a null array throws.
            ListOptions = new List<string>(listOptions);
        }

        public List<string> ListOptions { get; set; }        
    }
}
