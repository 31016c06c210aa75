/*
 * Internal field of type RichTextEditor that also stores a default text. It is the only field type
 * here that passes isHtml as true.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models
{
    internal class RichTextEditorField : CategoryField
    {
        public RichTextEditorField(FieldNameId fieldNameId, string defaultText) : base(FieldRole.Regular, FieldType.RichTextEditor, fieldNameId, true)
        {
            DefaultText = defaultText;
        }

        public string DefaultText { get; }
    }
}
