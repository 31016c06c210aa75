/*
 * Lets a record field holding a yes/no answer, plus optional free text, be edited through bindable
 * properties. The constructor parses the field's JSON Value into a YesNoFieldDataModel, and each
 * change to IsYesEnabled or SubFieldText updates that model and serializes it back into the
 * RecordField, so the record keeps the current state. Titles are looked up once, at construction,
 * in FieldResources by enum member name. The sub-field text is shown only when the answer is yes
 * and the field was built with a sub-field.
 */
using System;
using MelriZo.Models.Dtos;
using MelriZo.Models.Enums;
using MelriZo.Resx;
using Newtonsoft.Json;
using BelbeLor.Core.UI.ViewModels;
using static MelriZo.Resx.FieldResources;

namespace MelriZo.UI.Edit.YesNo
{
    public class YesNoFieldViewModel : BaseViewModel, IEditFieldViewModel
    {
        #region Fields

        private readonly RecordField field;
        private readonly bool hasSubField;
        private readonly YesNoFieldDataModel model;

        private string title;
        private string subFieldTitle;

        #endregion

        #region Ctor

        public YesNoFieldViewModel(RecordField field, FieldNameId subFieldNameId, bool hasSubField)
        {
            this.field = field;
            this.hasSubField = hasSubField;
            SetTitle(field.FieldNameId, hasSubField, subFieldNameId);

            // A null or empty Value starts from a fresh model; otherwise the stored JSON is
            // parsed.
            model = string.IsNullOrEmpty(field.Value) ? new YesNoFieldDataModel() : JsonConvert.DeserializeObject<YesNoFieldDataModel>(field.Value);
        }

        #endregion

        #region Properties

        /// <summary>
        /// For viewmodels, this is the DataModel serialized to json
        /// </summary>
        public string Value
        {
            get => field.Value;
            set
            {
                // Writes straight into the shared RecordField and raises a change only when the
                // JSON string actually differs.
                if (field.Value != value)
                {
                    field.Value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        public bool IsYesEnabled
        {
            get => model.IsYes;
            set
            {
                if (value != model.IsYes)
                {
                    model.IsYes = value;
                    // Switching to no clears the sub-field text, so no stale text stays in the
                    // serialized JSON.
                    if (!value)
                    {
                        model.SubFieldText = "";
                    }
                    Value = JsonConvert.SerializeObject(model);
                    OnPropertyChanged(nameof(IsYesEnabled));
                    // ShowSubField is derived from IsYes, so its binding must be told to refresh
                    // too.
                    OnPropertyChanged(nameof(ShowSubField));
                }
            }
        }

        /// <summary>
        /// With hasSubField false this stays false even when the answer is yes.
        /// </summary>
        public bool ShowSubField => model.IsYes && hasSubField;

        public string SubFieldText
        {
            get => model.SubFieldText;
            set
            {
                if (model.SubFieldText != value)
                {
                    model.SubFieldText = value;
                    Value = JsonConvert.SerializeObject(model);
                    OnPropertyChanged(nameof(SubFieldText));
                }
            }
        }

        public string Title
        {
            get => title;
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        public string SubFieldTitle
        {
            get => subFieldTitle;
            set
            {
                if (subFieldTitle != value)
                {
                    subFieldTitle = value;
                    OnPropertyChanged(nameof(SubFieldTitle));
                }
            }
        }

        #endregion

        #region Methods

        private void SetTitle(FieldNameId fieldNameId, bool hasSubField, FieldNameId subFieldNameId)
        {
            // Enum.GetName gives null for a value with no named member, so the lookup falls back
            // to an empty name.
            var name = Enum.GetName(typeof(FieldNameId), field.FieldNameId) ?? "";
            Title = FieldResources.ResourceManager.GetString(name);
            if (hasSubField)
            {
                name = Enum.GetName(typeof(FieldNameId), subFieldNameId) ?? "";
                // The sub-field title is looked up only when a sub-field exists; otherwise
                // SubFieldTitle stays null.
                SubFieldTitle = FieldResources.ResourceManager.GetString(name);
            }
        }

        #endregion
    }
}
