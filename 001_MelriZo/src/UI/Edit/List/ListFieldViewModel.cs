/*
 * Exposes one RecordField for editing through a list picker. The constructor turns the field's
 * FieldNameId into a localized title and builds the picker prompt from that title. Value reads and
 * writes straight through to the wrapped field. Setters raise change notifications only when the
 * new value differs, and Value also notifies HasValue because both depend on the same field.
 */
using System;
using System.Collections.Generic;
using MelriZo.Models.Dtos;
using BelbeLor.Core.UI.ViewModels;
using MelriZo.Models.Enums;
using MelriZo.Resx;

namespace MelriZo.UI.Edit.List
{
    public class ListFieldViewModel : BaseViewModel, IEditFieldViewModel
    {
        /// <summary>
        /// No separate copy of the value is kept, so edits made through Value land directly in this
        /// object.
        /// </summary>
        private readonly RecordField field;
        private string title;
        private string pickerTitle;

        public ListFieldViewModel(RecordField recordField, List<string> listOptions)
        {
            field = recordField;
            ListOptions = listOptions;
            // Enum.GetName gives null for a number with no named member, so the fallback keeps a
            // null out of the resource lookup.
            var name = Enum.GetName(typeof(FieldNameId), field.FieldNameId) ?? "";
            title = FieldResources.ResourceManager.GetString(name);
            // The prompt is built once from the title, so later Title changes leave PickerTitle as
            // it was. If no resource matches, the prompt is only "Select ".
            pickerTitle = "Select " + title;
        }

        public List<string> ListOptions { get; set; }

        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }


        public string PickerTitle
        {
            get { return pickerTitle; }
            set
            {
                if (pickerTitle != value)
                {
                    pickerTitle = value;
                    OnPropertyChanged(nameof(PickerTitle));
                }
            }
        }

        public string Value
        {
            get { return field.Value; }
            set
            {
                if (field.Value != value)
                {
                    field.Value = value;
                    OnPropertyChanged(nameof(Value));
                    // HasValue has no setter of its own, so its change is announced here whenever
                    // the value changes.
                    OnPropertyChanged(nameof(HasValue));
                }
            }
        }

        public bool HasValue => !string.IsNullOrEmpty(field.Value);
    }
}
