/*
 * Read-only shape of a category node: its id, flags, display text, fields and child categories.
 */
using MelriZo.Models.Enums;

namespace MelriZo.Models.Interfaces
{
    public interface ICategory
    {
        CategoryId Id { get; }

        bool HasChildren { get; }
        bool IsDeprecated { get; }

        bool ShowChildrenList { get; }

        bool IsSingleForm { get; }

        /// <summary>
        /// Count is the only member with a setter.
        /// </summary>
        int Count { get; set; }

        string Title { get; }

        string FormsHelpFilename { get; }

        string Image { get; }

        CategoryField[] Fields { get; }

        Category[] Children { get; }
    }
}
