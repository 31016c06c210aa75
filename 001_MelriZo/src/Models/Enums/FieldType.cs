/*
 * Field kinds stored as a byte; the values 3 and 5 have no member.
 */
namespace MelriZo.Models.Enums
{
    public enum FieldType : byte
    {
        File = 0,
        Entry = 1,
        Editor = 2,
        Password = 4,
        Attachments = 6,
        YesNo = 7,
        List = 8,
        ReadOnlyLabel = 9,
        RichTextEditor = 10
    }
}
