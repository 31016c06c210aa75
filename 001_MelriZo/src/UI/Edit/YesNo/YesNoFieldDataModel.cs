/*
 * Holds a yes/no answer together with the text of its sub-field.
 */
namespace MelriZo.UI.Edit.YesNo
{
    public class YesNoFieldDataModel
    {
        public bool IsYes { get; set; }
        public string SubFieldText { get; set; }
    }
}
