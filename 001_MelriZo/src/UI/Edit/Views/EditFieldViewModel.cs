/*
 * View model for one plain form field (entry, editor, password or read-only label). It reads and
 * writes the wrapped RecordField's Value directly. A non-default field takes its title from its
 * custom title. A default field takes its title from a resource whose key is the FieldNameId enum
 * name. Deletion, from the command or the menu, is handed to the owning EditPageViewModel.
 */
using System;
using System.Text;
using MelriZo.Models.Dtos;
using MelriZo.Models.Enums;
using MelriZo.Resx;
using Xamarin.Forms;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Edit.Views
{
    public class EditFieldViewModel : BaseViewModel, IEditFieldViewModel
    {
        private readonly RecordField field;
        private readonly EditPageViewModel editPage;
        private string title;
        
        
        public EditFieldViewModel(RecordField field, EditPageViewModel editPage)
        {
            this.field = field;
            this.editPage = editPage;
            this.MenuCommand = new Command(this.OnMenu);
            this.DeleteCommand = new Command(async () => await editPage.DeleteField(this, field));
            this.SetTitle();
        }
        
        public string Title
        {
            get => title;
            set
            {
                if (title != value)
                {
                    title = value;
                    this.OnPropertyChanged();
                }
            }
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

        public bool ValueBool
        {
            // The value is stored as text: true round-trips as "True". Convert.ToBoolean gives
            // false for null and throws FormatException for text such as "yes".
            get => Convert.ToBoolean(Value);
            set
            {
                // Setting Value raises the Value and HasValue notifications before ValueBool
                // raises its own.
                if (Value != value.ToString())
                {
                    Value = value.ToString();
                    OnPropertyChanged();
                }
            }
        }

        public bool HasValue => !string.IsNullOrEmpty(field.Value?.Trim());

        public FieldRole Role => field.Role;
        public FieldType Type => field.Type;
        public bool IsNotDefault => !field.IsDefault;
        
        public Command MenuCommand { get; }
        public Command DeleteCommand { get; }
        
        private async void OnMenu()
        {
            var result = await Application.Current.MainPage.DisplayActionSheet(
                AppResources.SelectAction, AppResources.Cancel,
                null, AppResources.RenameField, AppResources.Delete, AppResources.Clear);

            // Delete takes the same page path as DeleteCommand. Clear sets Value to null, which
            // makes HasValue false.
            if (result == AppResources.Delete) await editPage.DeleteField(this, field);
            if (result == AppResources.Clear) Value = null;
        }

        private void SetTitle()
        {
            if (field.IsDefault == false)
            {
                this.Title = field.CustomFieldTitle;
            }
            else
            {
                var name = Enum.GetName(typeof(FieldNameId), field.FieldNameId) ?? "";
                // This writes the backing field, so no change notification is raised. SetTitle
                // runs only from the constructor.
                this.title = FieldResources.ResourceManager.GetString(name);
            }
        }
    }
}
