/*
 * Chooses the view that renders each edit-form field view model. The constructor builds one
 * DataTemplate per view type, and OnSelectTemplate reuses them, checking the item's runtime type.
 * For an EditFieldViewModel it then switches on the field's FieldType. An unknown field type is
 * reported to App Center Crashes but still shown with the editor template. An unrecognised item or
 * an exception is reported and the method returns null.
 */
using MelriZo.UI.Edit.Attachments;
using MelriZo.UI.Edit.List;
using MelriZo.UI.Edit.RichText;
using MelriZo.UI.Edit.Views;
using MelriZo.UI.Edit.YesNo;
using Microsoft.AppCenter.Crashes;
using System;
using MelriZo.Models.Enums;
using Xamarin.Forms;

namespace MelriZo.UI.Edit
{
    public class EntityFieldDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EntryTemplate { get; }
        public DataTemplate PasswordTemplate { get; }
        public DataTemplate EditorTemplate { get; }
        public DataTemplate AttachmentsTemplate { get; }
        public DataTemplate YesNoTemplate { get; }
        public DataTemplate ListTemplate { get; }
        public DataTemplate LabelTemplate { get; set; }
        public DataTemplate RichTextEditorTemplate { get; set; }

        /// <summary>
        /// Each template is created once here, so every call hands back one of these shared
        /// instances instead of building a new template per item.
        /// </summary>
        public EntityFieldDataTemplateSelector()
        {
            this.EntryTemplate = new DataTemplate(typeof(EditFieldEntryView));
            this.PasswordTemplate = new DataTemplate(typeof(EditFieldPasswordView));
            this.EditorTemplate = new DataTemplate(typeof(EditFieldEditorView));
            this.AttachmentsTemplate = new DataTemplate(typeof(AttachmentsFieldView));
            this.YesNoTemplate = new DataTemplate(typeof(YesNoFieldView));
            this.ListTemplate = new DataTemplate(typeof(ListFieldView));
            this.LabelTemplate = new DataTemplate(typeof(LabelFieldView));
            this.RichTextEditorTemplate = new DataTemplate(typeof(RichTextEditorView));
        }
        
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            try
            {
                // Normal fields (Entry, Editor, Password, read-only label)
                if (item is EditFieldViewModel field)
                {
                    switch (field.Type)
                    {
                        case FieldType.Entry:
                            return EntryTemplate;
                        case FieldType.Editor:
                            return EditorTemplate;
                        case FieldType.Password:
                            return PasswordTemplate;
                        case FieldType.ReadOnlyLabel:
                            return LabelTemplate;
                        // A field type outside these four is logged but still rendered with the
                        // multi-line editor, so the field stays visible on the form.
                        default:
                            Crashes.TrackError(new ArgumentException($"Invalid EditFieldViewModel field type {field.Type}"));
                            return EditorTemplate;
                    }
                }
                // These checks are reached only when the item is not an EditFieldViewModel, and
                // the other field kinds are told apart by view model class alone.
                if (item is AttachmentsFieldViewModel) return AttachmentsTemplate;
                if (item is YesNoFieldViewModel) return YesNoTemplate;
                if (item is ListFieldViewModel) return ListTemplate;
                if (item is RichTextEditorViewModel) return RichTextEditorTemplate;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            // Reached when nothing matched or an exception was caught. For a null item the ?.
            // makes the logged type name empty.
            Crashes.TrackError(new ArgumentException("Invalid form field view model " + item?.GetType().FullName));
            return null;
        }
    }
}
