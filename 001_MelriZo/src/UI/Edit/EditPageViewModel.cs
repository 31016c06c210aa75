/*
 * Drives the page that edits one record. OnParameterSet looks up the record's category and builds
 * one editor view model for each field it can resolve, subscribing to each so a change to a
 * "value" property marks the page dirty. The dirty flag gates persistence: SaveData writes the
 * record through the records service only when something changed, and it runs on back, on print
 * and when the page disappears. Adding and deleting fields changes both the editor list and the
 * record's own field list before the record is saved. Deleting the whole record first removes the
 * attachments held by attachment editors, then the record, then navigates back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using MelriZo.Models;
using MelriZo.Models.Dtos;
using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;
using MelriZo.Services.Interfaces;
using MelriZo.UI.Edit.List;
using MelriZo.UI.Edit.RichText;
using MelriZo.UI.Edit.Views;
using MelriZo.UI.Edit.YesNo;
using MelriZo.UI.PdfViewer;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Edit
{
    using Resx = MelriZo.Resx.AppResources;

    /// <summary>
    /// Most members read Parameter, the record being edited, and the category resolved for it in
    /// OnParameterSet.
    /// </summary>
    public class EditPageViewModel : BasePageViewModel<Record>, IPageEventsViewModel
    {
        /// <summary>
        /// Category of the edited record, resolved in OnParameterSet; it may be null. The title and
        /// analytics paths tolerate null, but CreateFieldViewModel dereferences it, so a null
        /// category raises an exception there that OnParameterSet catches.
        /// </summary>
        private ICategory category;
        private readonly IRecordsService recordsService;
        private readonly ICategoriesService categoriesService;
        private readonly INavigationService navigationService;
        private readonly ICryptoFileStorage fileStorage;
        private readonly IDialogService dialogService;
        private readonly ICrudDataService<Attachment, AttachmentEntity> attachmentDataService;
        private readonly ICameraService cameraService;
        private readonly IAudioHelpService audioHelpService;
        private readonly IAppAnalyticsService appAnalyticsService;
        /// <summary>
        /// Set when any field editor reports a change to its value property, and cleared after a
        /// save or a delete. While it is false, SaveData skips the write.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Makes the category's audio help auto-play only on the first PageAppearing for this view
        /// model.
        /// </summary>
        private bool alreadyLoaded;
        /// <summary>
        /// Set after the first back press has started a save; a later back press navigates directly
        /// instead of saving again.
        /// </summary>
        private bool alreadyTriedSave;
        private ImageSource image;
        private bool hasImage;
        private bool isSingleField;
        private string formsHelpFilename;

        public EditPageViewModel(
            IRecordsService recordsService,
            ICategoriesService categoriesService,
            INavigationService navigationService,
            ICryptoFileStorage fileStorage,
            IDialogService dialogService,
            ICrudDataService<Attachment, AttachmentEntity> attachmentDataService,
            ICameraService cameraService,
            IAudioHelpService audioHelpService,
            IAppAnalyticsService appAnalyticsService,
            IPrintFormsService printFormsService,
            IPopupNavigation popupNavigation)
        {
            this.recordsService = recordsService;
            this.categoriesService = categoriesService;
            this.navigationService = navigationService;
            this.fileStorage = fileStorage;
            this.dialogService = dialogService;
            this.attachmentDataService = attachmentDataService;
            this.cameraService = cameraService;
            this.audioHelpService = audioHelpService;
            this.appAnalyticsService = appAnalyticsService;
            BackCommand = new Command(async () => await this.OnBack());
            DeleteCommand = new Command(async () => await this.DeleteRecord());
            AddFieldCommand = new Command(() => AddField(FieldType.Editor, "Additional Information"));
            HelpCommand = new Command(() =>
            {
                var options = new PdfViewerOptions { LoadPdfBusyMessage = "Loading help, please wait...", LoadPdfErrorMessage = "An unexpected error occurred while loading help." };
                // The help file address is a base address taken from an environment variable, or a
                // built-in default, with the help file name appended. The PDF is fetched only when
                // the viewer asks for its stream.
                options.LoadPdfStream = async () => await options.LoadPdfFromUrl((System.Environment.GetEnvironmentVariable("MELRIZO_FILES_URL") ?? "https://files.example/public") + "/Help_Forms.pdf");
                appAnalyticsService.LogEvent("show_forms_help");
                navigationService.Navigate<PdfViewerPageViewModel, PdfViewerOptions>(options, true);
            });
            // Saves pending edits first, without leaving the page. It then opens the PDF viewer,
            // whose stream the print service produces from the record and the category title;
            // printFormsService is captured here rather than kept in a field.
            PrintAction = async () =>
            {
                await SaveData(false);
                var options = new PdfViewerOptions
                {
                    LoadPdfBusyMessage = "Creating printable document, please wait...",
                    LoadPdfErrorMessage = "An unexpected error occurred while creating printable document.",
                    LoadPdfStream = async () => await printFormsService.Print(Parameter, Title)
                };
                navigationService.Navigate<PdfViewerPageViewModel, PdfViewerOptions>(options, true);
            };
        }

        public ICommand BackCommand { get; }
        public ICommand HelpCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand AddFieldCommand { get; }
        public System.Action PrintAction { get; }

        /// <summary>
        /// Set by AddField; nothing in this class resets it.
        /// </summary>
        public bool AddingCustomField { get; set; }

        public ImageSource Image
        {
            get => this.image;
            set
            {
                this.image = value;
                OnPropertyChanged("Image");
            }
        }

        public bool HasImage
        {
            get => this.hasImage;
            set
            {
                this.hasImage = value;
                OnPropertyChanged("HasImage");
            }
        }

        public bool IsSingleField
        {
            get => this.isSingleField;
            set
            {
                this.isSingleField = value;
                OnPropertyChanged("IsSingleField");
            }
        }

        public string Title { get; private set; }
        

        public string FormsHelpFilename
        {
            get => this.formsHelpFilename;
            set
            {
                this.formsHelpFilename = value;
                OnPropertyChanged("FormsHelpFilename");
            }
        }

        /// <summary>
        /// Editors shown on the page. OnParameterSet replaces the whole collection, and AddField
        /// and DeleteField keep it in step with Parameter.Fields, though record fields that could
        /// not be resolved have no entry here.
        /// </summary>
        public ObservableCollection<IEditFieldViewModel> Fields { get; private set; } = new ObservableCollection<IEditFieldViewModel>();

        /// <summary>
        /// Creates a user-defined regular field, adds its model to the record and a plain editor
        /// for it to Fields, then saves the record. The editor is subscribed to, so editing it
        /// marks the page dirty.
        /// </summary>
        public void AddField(FieldType type, string title)
        {
            AddingCustomField = true;
            var model = new RecordField { IsDefault = false, Role = FieldRole.Regular, Type = type, FieldNameId = FieldNameId.UserCreated, CustomFieldTitle = title };
            var vm = new EditFieldViewModel(model, this);
            vm.PropertyChanged += OnFieldPropertyChanged;
            Fields.Add(vm);
            Parameter.Fields.Add(model);
            this.recordsService.UpdateRecord(Parameter);
        }

        /// <summary>
        /// Asks for confirmation only when the editor holds a value; an empty field is removed at
        /// once. If the user answers no, nothing changes.
        /// </summary>
        public async Task DeleteField(EditFieldViewModel editField, RecordField recordField)
        {
            if (editField.HasValue)
            {
                await this.dialogService.ShowConfirmation(Resx.DeleteAdditionalInfoFieldMessage, Resx.DeleteAdditionalInfoFieldTitle, Resx.ConfirmYesButton, Resx.ConfirmNoButton, async response =>
                {
                    if (response)
                        await DeleteAndUpdateList();
                });
            }
            else
            {
                await DeleteAndUpdateList();
            }

            // Removes the editor and its model from their lists, then persists the record so the
            // removal survives leaving the page.
            async Task DeleteAndUpdateList()
            {
                Fields.Remove(editField);
                Parameter.Fields.Remove(recordField);
                await this.recordsService.UpdateRecord(Parameter);
            }
        }

        /// <summary>
        /// Editors are built only for fields whose type can be resolved; unresolved fields stay in
        /// Parameter.Fields but get no editor. An exception is tracked and swallowed, which leaves
        /// Fields empty.
        /// </summary>
        protected override void OnParameterSet()
        {
            try
            {
                this.category = this.categoriesService.GetCategory(Parameter.CategoryId);
                Title = this.category?.Title ?? "";
                FormsHelpFilename = this.category?.FormsHelpFilename ?? "Help_Forms.pdf";

                var fields = new List<IEditFieldViewModel>();
                foreach (var field in Parameter.Fields)
                {
                    var fieldViewModel = CreateFieldViewModel(field);
                    if (fieldViewModel != null)
                    {
                        fields.Add(fieldViewModel);
                    }
                }

                Fields = new ObservableCollection<IEditFieldViewModel>(fields);
                // Subscriptions are attached after the collection is built, so every editor,
                // whatever its type, marks the page dirty when its value changes.
                foreach (var field in Fields)
                {
                    field.PropertyChanged += OnFieldPropertyChanged;
                }

                // Counts only the editors that were built. For example, a record with two fields,
                // one of them a list field with no matching category definition, gives one editor
                // and true.
                IsSingleField = Fields.Count == 1;
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private IEditFieldViewModel CreateFieldViewModel(RecordField field)
        {
            // List, YesNo and RichTextEditor fields need the category's definition with the same
            // FieldNameId and of the matching subclass; without it the method falls through to
            // null and the field gets no editor. SingleOrDefault throws if the category defines
            // that id more than once, and OnParameterSet catches the exception.
            switch (field.Type)
            {
                case FieldType.Attachments: return new Attachments.AttachmentsFieldViewModel(this.fileStorage, this.navigationService, this.cameraService, this.attachmentDataService, this.dialogService, field, this.appAnalyticsService, this.category.Title);
                case FieldType.List:
                    if (this.category.Fields.SingleOrDefault(f => f.FieldNameId == field.FieldNameId) is ListField stringListField)
                    {
                        return new ListFieldViewModel(field, stringListField.ListOptions);
                    }
                    break;
                case FieldType.YesNo:
                    if (this.category.Fields.SingleOrDefault(f => f.FieldNameId == field.FieldNameId) is YesNoField yesNoField)
                    {
                        return new YesNoFieldViewModel(field, yesNoField.SubFieldNameId, yesNoField.HasSubField);
                    }
                    break;
                case FieldType.RichTextEditor:
                    if (this.category.Fields.SingleOrDefault(f => f.FieldNameId == field.FieldNameId) is RichTextEditorField richTextEditorField)
                    {
                        return new RichTextEditorViewModel(field, richTextEditorField.DefaultText);
                    }
                    break;
                // Every other type gets the generic editor, which receives this view model.
                default: return new EditFieldViewModel(field, this);
            }
            return null;
        }

        private void OnFieldPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Matches the property name case-insensitively, so "Value" and "value" both count;
            // other property changes leave the flag alone.
            if (e.PropertyName.ToLower() == "value")
                this.isDirty = true;
        }

        /// <summary>
        /// Returns the result of the confirmation dialog call; the deletion itself runs in the
        /// callback only on a yes answer.
        /// </summary>
        private async Task<bool> DeleteRecord()
        {
            return await this.dialogService.ShowConfirmation(Resx.DeleteInformationMessage, Resx.DeleteInformationTitle, Resx.ConfirmYesButton, Resx.ConfirmNoButton, async response =>
            {
                if (response)
                {
                    await ExecuteAsync(async () =>
                    {
                        // Attachments are removed before the record so their stored files are not
                        // left behind once the record is gone.
                        foreach (var field in Fields)
                        {
                            if (field is Attachments.AttachmentsFieldViewModel t)
                                await t.DeleteAllAttachments();
                        }
                        this.appAnalyticsService.LogEvent("delete_form", "Name", this.category?.Title);
                        await this.recordsService.DeleteRecord(Parameter);
                        // Cleared before navigating back so that a later SaveData, such as the one
                        // in PageDisappearing, does not write the deleted record again.
                        this.isDirty = false;
                        this.navigationService.Back();
                    }, "Deleting information...", true, Resx.DeleteInformationError);
                }
            });
        }

        /// <summary>
        /// Load runs on every appearance, so editors that load data refresh each time the page is
        /// shown.
        /// </summary>
        public async Task PageAppearing()
        {
            if (!alreadyLoaded)
            {
                alreadyLoaded = true;
                this.audioHelpService.AutoPlayForm(Parameter.CategoryId);
            }

            foreach (var field in Fields)
            {
                if (field is ILoadViewModel loadable)
                {
                    await loadable.Load();
                }
            }
        }

        private bool ImageResourceExists(string name)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resources = assembly.GetManifestResourceNames();
            foreach (var resource in resources)
            {
                if (resource == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first press saves if dirty and navigates back inside SaveData; if the page is still
        /// shown afterwards, a further press skips saving and navigates directly. Presses while
        /// busy are ignored. Only one branch runs per call, because alreadyTriedSave is set after
        /// the first test.
        /// </summary>
        private async Task OnBack()
        {
            if (!IsBusy && alreadyTriedSave)
                this.navigationService.Back();

            if (!IsBusy && !alreadyTriedSave)
            {
                await SaveData(true);
                alreadyTriedSave = true;
            }
        }

        /// <summary>
        /// Runs inside ExecuteAsync with a busy message. The record is written only when dirty, and
        /// when navigateBack is true, navigation happens after the save.
        /// </summary>
        private async Task SaveData(bool navigateBack)
        {
            await ExecuteAsync(async () =>
            {
                if (this.isDirty)
                {
                    this.appAnalyticsService.LogEvent("save_form", "Name", this.category?.Title);
                    await this.recordsService.UpdateRecord(Parameter);
                    this.isDirty = false;
                }
                if (navigateBack)
                {
                    this.navigationService.Back();
                }
            }, "Saving data...", true, null);
        }

        /// <summary>
        /// Saves without navigating, stops audio help, then lets the editors that support cleanup
        /// release their resources.
        /// </summary>
        public async Task PageDisappearing()
        {
            await SaveData(false);

            //Stop playing messages
            this.audioHelpService.Stop(false);

            foreach (var field in Fields)
            {
                if (field is ICleanUpViewModel canCleanup)
                {
                    canCleanup.CleanUp();
                }
            }
        }
    }
}
