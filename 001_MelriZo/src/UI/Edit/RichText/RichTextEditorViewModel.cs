/*
 * Wraps a RecordField for the rich text editor. Edits go straight into the field, and change
 * notifications are raised for Value and HasValue.
 */
using MelriZo.Models.Dtos;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Edit.RichText
{
    public class RichTextEditorViewModel : BaseViewModel, IEditFieldViewModel
    {
        private readonly RecordField field;

        public string TextValue { get; }

        public RichTextEditorViewModel(RecordField field, string defaultValue)
        {
            this.field = field;
            // Captured once at construction, with defaultValue used when the field has no value;
            // it does not follow later Value changes.
            TextValue = field.Value ?? defaultValue;
        }

        public string Value
        {
            get => field.Value;
            set
            {
                if (field.Value != value)
                {
                    field.Value = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(HasValue));
                }
            }
        }

        /// <summary>
        /// Whitespace-only text counts as empty, e.g. "  " trims to "" and gives false.
        /// </summary>
        public bool HasValue => !string.IsNullOrEmpty(field.Value?.Trim());
    }
}
