/*
 * Backs the page that edits a sponsor: it loads the sponsor passed in as Parameter into four
 * validated fields, lets the user pick a new logo, manages the sponsor's admin users and license
 * bundles, and writes everything back through the cloud services. A logo change is a two-step
 * handoff through shared fields. SelectSponsorLogo stores a pending local file in
 * sponsorLogoImageEditingName. SaveSponsorLogoImage later turns it into the sponsor's permanent
 * attachment name in savedPhotoFileName, and SaveData copies that name onto the sponsor before
 * Update. Every property change marks IsDirty, and PageDisappearing calls SaveData, so leaving the
 * page saves only when the fields are valid and something changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MelriZo.Services.Interfaces;
using Microsoft.AppCenter.Crashes;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Data.Models.Users;
using BelbeLor.Core.Extensions;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;
using BelbeLor.Core.Validations;

namespace MelriZo.UI.Sponsors.Edit
{
    /// <summary>
    /// View model for the Edit page.
    /// </summary>
    public class EditSponsorPageViewModel : BasePageViewModel<Sponsor>, IPageEventsViewModel
    {
        /// <summary>
        /// The services below are injected once in the constructor and never replaced; both popup
        /// view models created here receive the same sponsor, popup, dialog and mapper instances.
        /// </summary>
        private readonly ISponsorCloudDataService sponsorCloudDataService;
        private readonly ICameraService cameraService;
        private readonly ICryptoFileStorage fileStorage;
        private readonly IDialogService dialogService;
        private readonly ICloudDataService<Attachment> attachmentCloudDataService;
        private readonly IAttachmentBlobCloudService attachmentBlobCloudService;
        private readonly IPopupNavigation popupNavigation;
        private readonly IMapper mapper;
        private readonly IUserDataService userDataService;
        /// <summary>
        /// Local path of a logo picked in SelectSponsorLogo but not yet saved; null means there is
        /// no pending logo change, and SaveSponsorLogoImage sets it back to null once it has copied
        /// the file.
        /// </summary>
        private string sponsorLogoImageEditingName;
        /// <summary>
        /// Final logo file name, such as "attachment-42.jpg", produced by SaveSponsorLogoImage for
        /// SaveData to copy onto the sponsor; null when no new logo was saved or when the upload or
        /// save failed.
        /// </summary>
        private string savedPhotoFileName;

        /// <summary>
        /// Constructor for the view model.
        /// </summary>
        /// <param name="navigationService">Navigation service that will be used</param>
        /// <param name="sponsorCloudDataService">Data service for cloud synchronization of sponsors</param>
        /// <param name="cameraService">Camera service.</param>
        /// <param name="fileStorage">File storage service</param>
        /// <param name="dialogService">DIalog service.</param>
        /// <param name="attachmentCloudDataService">Attachment cloud data service.</param>
        /// <param name="attachmentBlobCloudService">Blob storage service.</param>
        /// <param name="mapper">Automapper service</param>
        /// <param name="userDataService">User data service</param>
        /// <param name="popupNavigation">Popup navigation</param>
        public EditSponsorPageViewModel(
                INavigationService navigationService,
                ISponsorCloudDataService sponsorCloudDataService,
                ICameraService cameraService,
                ICryptoFileStorage fileStorage,
                IDialogService dialogService,
                ICloudDataService<Attachment> attachmentCloudDataService,
                IAttachmentBlobCloudService attachmentBlobCloudService,
                IPopupNavigation popupNavigation,
                IMapper mapper,
                IUserDataService userDataService)
        {
            this.sponsorCloudDataService = sponsorCloudDataService;
            this.cameraService = cameraService;
            this.fileStorage = fileStorage;
            this.dialogService = dialogService;
            this.attachmentCloudDataService = attachmentCloudDataService;
            this.attachmentBlobCloudService = attachmentBlobCloudService;
            this.popupNavigation = popupNavigation;
            this.mapper = mapper;
            this.userDataService = userDataService;

            // The back command comes straight from the navigation service, so going back needs no
            // logic in this view model.
            BackCommand = navigationService.BackCommand;

            // Rules are attached before the change handlers are wired, so the fields already carry
            // their validation when the handlers start marking the page dirty.
            AddValidations();
            // Any change event raised by one of the four field objects sets IsDirty through
            // PropertyChangedIsDirty, alongside the OnPropertyChanged override further down.
            Name.PropertyChanged += PropertyChangedIsDirty;
            Phone.PropertyChanged += PropertyChangedIsDirty;
            Email.PropertyChanged += PropertyChangedIsDirty;
            Address.PropertyChanged += PropertyChangedIsDirty;

            SelectLogoCommand = new Command(async () => await SelectSponsorLogo());
            AddAdminUserCommand = new Command(async () =>
            {
                // The search results are reset to an empty collection before each popup opens, so
                // results from an earlier search do not reappear; the popup page is given this
                // view model itself.
                UserSearchResults = new ObservableCollection<AdminUserSearchResultsViewModel>();
                await this.popupNavigation.PushAsync(new AddAdminUserPage(this));
            });
            SearchUsersCommand = new Command(async () => await SearchForUsers());
            // CanEditLicenses stays false when there is no current user or the user has no role
            // list; otherwise it is true if either of the two roles is present.
            if (this.userDataService.CurrentUser?.Roles != null)
            {
                CanEditLicenses = this.userDataService.CurrentUser.Roles.Contains("super-admin") || this.userDataService.CurrentUser.Roles.Contains("manage-sponsors");
            }

            AddLicenseBundleCommand = new Command(async () => await AddLicenseBundle());
        }

        /// <summary>
        /// Command to select a new logo for the sponsor
        /// </summary>
        public Command SelectLogoCommand { get; }

        /// <summary>
        /// Search users command
        /// </summary>
        public Command SearchUsersCommand { get; }

        /// <summary>
        /// Add license bundle command
        /// </summary>
        public Command AddLicenseBundleCommand { get; }

        /// <summary>
        /// Common handler for changes in properties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyChangedIsDirty(object sender, PropertyChangedEventArgs e)
        {
            // No comparison is made with the old value, so any change event counts, even one that
            // restores the original text.
            IsDirty = true;
        }

        /// <summary>
        /// Add all validations for user data
        /// </summary>
        private void AddValidations()
        {
            // Name, Phone and Address reject null or empty values, while Email uses its own email
            // rule; Validate later only reads the IsValid results of these rules.
            Name.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Name cannot be blank." });
            Phone.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Phone cannot be blank." });
            Email.Validations.Add(new IsValidEmailRule());
            Address.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Address cannot be blank." });
        }

        #region ICloseablePageViewModel implementation

        /// <summary>
        /// Back command
        /// </summary>
        public Command BackCommand { get; }

        /// <summary>
        /// Add sponsor admin user command
        /// </summary>
        public Command AddAdminUserCommand { get; }

        /// <summary>
        /// Flag to determine if any data was changed.
        /// </summary>
        public bool IsDirty { get; set; } = false;
        #endregion

        #region BasePageViewModel overrides
        /// <summary>
        /// Additional page initialization when the asset is passed.
        /// </summary>
        protected override void OnParameterSet()
        {
            // The null-conditional reads leave all four fields null when no sponsor was passed,
            // instead of throwing.
            Name.Value = Parameter?.Name;
            Phone.Value = Parameter?.PhoneNumber;
            Email.Value = Parameter?.Email;
            Address.Value = Parameter?.Address;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Stays null until LoadLicenseBundles succeeds, and that null is how LoadLicenseBundles
        /// knows it still has to fetch.
        /// </summary>
        private ObservableCollection<SponsorLicenseBundleViewModel> licenseBundles;
        /// <summary>
        /// Collection of license bundles provided
        /// </summary>
        public ObservableCollection<SponsorLicenseBundleViewModel> LicenseBundles
        {
            get => licenseBundles;
            set
            {
                // This setter, like the other property setters in this class, raises a change only
                // when the new value differs from the stored one, and raising it goes through the
                // override at the end that also sets IsDirty.
                if (!value.Equals(licenseBundles))
                {
                    licenseBundles = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Replaced as a whole by SearchForUsers and by the add-admin command instead of being
        /// edited in place.
        /// </summary>
        private ObservableCollection<AdminUserSearchResultsViewModel> userSearchResults;
        /// <summary>
        /// Collection of search results
        /// </summary>
        public ObservableCollection<AdminUserSearchResultsViewModel> UserSearchResults
        {
            get => userSearchResults;
            set
            {
                if (!value.Equals(userSearchResults))
                {
                    userSearchResults = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool canEditLicenses;
        /// <summary>
        /// Determines if the user can edit licenses
        /// </summary>
        public bool CanEditLicenses
        {
            get => canEditLicenses;
            set
            {
                if (!value.Equals(canEditLicenses))
                {
                    canEditLicenses = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Null until the first LoadUserAdmins; after that it is replaced with a fresh collection
        /// on each forced reload.
        /// </summary>
        private ObservableCollection<SponsorAdminUser> adminUsers;
        /// <summary>
        /// Collection of admin users of sponsor
        /// </summary>
        public ObservableCollection<SponsorAdminUser> AdminUsers
        {
            get => adminUsers;
            set
            {
                if (!value.Equals(adminUsers))
                {
                    adminUsers = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Adds a new sponsor license bundle
        /// </summary>
        /// <returns></returns>
        private async Task AddLicenseBundle()
        {
            // The popup gets the same LicenseBundles instance, not a copy, together with the
            // sponsor id; if the bundles were never loaded it receives null.
            var viewModel = new AddEditLicenseBundleViewModel(sponsorCloudDataService, popupNavigation, dialogService, mapper)
            {
                SponsorId = Parameter.Id,
                LicenseBundles = LicenseBundles
            };
            // The command finishes once the popup has been pushed; this method does not wait for
            // the popup to close.
            await popupNavigation.PushAsync(new AddEditLicenseBundlePage(viewModel));
        }

        /// <summary>
        /// Add sponsor admin user
        /// </summary>
        /// <param name="result">The search result item</param>
        /// <returns></returns>
        public async Task AdminUserSearchResultTap(UserSearchResult result)
        {
            try
            {
                // The message is set before IsBusy so the busy indicator shows the right text as
                // soon as it appears.
                BusyMessage = "Adding sponsor user...";
                IsBusy = true;
                // The popup is closed and the list reloaded only when the service returns a user;
                // a null result leaves the popup open and shows no message.
                SponsorAdminUser toAdd = await this.sponsorCloudDataService.AddAdminUser(Parameter.Id, result.Id);
                if (toAdd != null)
                {
                    await this.popupNavigation.PopAsync();
                    // Passing true forces a reload, because AdminUsers is already loaded and would
                    // otherwise be skipped.
                    await LoadUserAdmins(true);
                }
            }
            catch (ApplicationException aex)
            {
                // This method, and each catch pair like it in this class, shows an
                // ApplicationException's message to the user directly, while any other exception
                // is reported to App Center Crashes and shown only as a generic resource message.
                await this.dialogService.ShowMessage(aex.Message, CoreUIResources.ApplicationErrorTitle, null);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(MelriZo.Resx.AppResources.AddSponsortUserError, CoreUIResources.ApplicationErrorTitle, null);
            }
            finally
            {
                // Runs on success and failure alike, so the busy indicator never stays on after an
                // error.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Edit license command
        /// </summary>
        /// <param name="license">License to edit</param>
        /// <returns></returns>
        public async Task EditLicense(SponsorLicenseBundleViewModel license)
        {
            // Setting Id on top of what AddLicenseBundle sets is what separates editing from
            // adding; Quantity and Comment are filled through their Value properties using
            // collection-initializer syntax on the existing objects.
            var viewModel = new AddEditLicenseBundleViewModel(sponsorCloudDataService, popupNavigation, dialogService, mapper)
            {
                Id = license.Id,
                SponsorId = Parameter.Id,
                LicenseBundles = LicenseBundles,
                Quantity = { Value = license.Quantity },
                Comment = { Value = license.Comment }
            };
            await popupNavigation.PushAsync(new AddEditLicenseBundlePage(viewModel));
        }

        /// <summary>
        /// Load license bundles
        /// </summary>
        /// <returns></returns>
        public async Task LoadLicenseBundles()
        {
            // Loads only once per view model; once LicenseBundles holds a collection, later calls
            // do nothing, and a failed load leaves it null so the next call tries again.
            if (LicenseBundles == null)
            {
                try
                {
                    this.IsBusy = true;
                    this.BusyMessage = "Loading sponsorship license bundles...";
                    var licenses = await this.sponsorCloudDataService.GetLicenseBundles(Parameter.Id);
                    // AutoMapper converts the service's bundle records into row view models before
                    // they are wrapped in an observable collection.
                    var licenseVMs = mapper.Map<IEnumerable<SponsorLicenseBundleViewModel>>(licenses);
                    LicenseBundles = new ObservableCollection<SponsorLicenseBundleViewModel>(licenseVMs);
                }
                catch (ApplicationException aex)
                {
                    await this.dialogService.ShowMessage(aex.Message, CoreUIResources.ApplicationErrorTitle, null);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    await dialogService.ShowMessage(MelriZo.Resx.AppResources.LoadLicenseBundleError, CoreUIResources.ApplicationErrorTitle, null);
                }
                finally
                {
                    this.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Load admin users for sponsor
        /// </summary>
        /// <param name="reload">Flag to indicate to force reload regardless of whether the data has been loaded.</param>
        /// <returns></returns>
        public async Task LoadUserAdmins(bool reload)
        {
            // With reload false this acts as a load-once guard, like LoadLicenseBundles; callers
            // that just changed the admin list pass true.
            if (reload || AdminUsers == null)
            {
                try
                {
                    this.IsBusy = true;
                    this.BusyMessage = "Loading sponsor admin users...";
                    var users = await this.sponsorCloudDataService.GetAdminUsers(Parameter.Id);
                    AdminUsers = new ObservableCollection<SponsorAdminUser>(users);
                }
                catch (ApplicationException aex)
                {
                    await this.dialogService.ShowMessage(aex.Message, CoreUIResources.ApplicationErrorTitle, null);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    await dialogService.ShowMessage(MelriZo.Resx.AppResources.LoadSponsorUsersError, CoreUIResources.ApplicationErrorTitle, null);
                }
                finally
                {
                    this.IsBusy = false;
                }
            }
        }

        private string searchEmail;
        public string SearchEmail
        {
            get => searchEmail;
            set
            {
                // When SearchEmail changes it goes through the same dirty-marking override, so
                // typing a search term also sets IsDirty.
                if (!value.Equals(searchEmail))
                {
                    searchEmail = value;
                    OnPropertyChanged();
                }
            }
        }

        private ImageSource image;
        /// <summary>
        /// Sponsor logo image
        /// </summary>
        public ImageSource Image
        {
            get => image;
            set
            {
                // Assigned only on the main thread in this class, by SelectSponsorLogo and
                // LoadPhoto, because the change notification reaches bound UI.
                if (!value.Equals(image))
                {
                    image = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Each validated field starts as an empty object, so the constructor can attach rules and
        /// handlers before any sponsor is set.
        /// </summary>
        private ValidatableObject<string> address = new ValidatableObject<string>();
        /// <summary>
        /// Address of the sponsor
        /// </summary>
        public ValidatableObject<string> Address
        {
            get => address;
            set
            {
                if (!value.Equals(address))
                {
                    address = value;
                    OnPropertyChanged();
                }
            }
        }

        private ValidatableObject<string> email = new ValidatableObject<string>();
        /// <summary>
        /// Email address of the sponsor
        /// </summary>
        public ValidatableObject<string> Email
        {
            get => email;
            set
            {
                if (!value.Equals(email))
                {
                    email = value;
                    OnPropertyChanged();
                }
            }
        }

        private ValidatableObject<string> phone = new ValidatableObject<string>();
        /// <summary>
        /// Phone of the sponsor
        /// </summary>
        public ValidatableObject<string> Phone
        {
            get => phone;
            set
            {
                if (!value.Equals(phone))
                {
                    phone = value;
                    OnPropertyChanged();
                }
            }
        }

        private ValidatableObject<string> name = new ValidatableObject<string>();
        /// <summary>
        /// Name of the sponsor
        /// </summary>
        public ValidatableObject<string> Name
        {
            get => name;
            set
            {
                if (!value.Equals(name))
                {
                    name = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        /// <summary>
        /// Remove a sponsor admin user
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public async Task DeleteAdminUser(SponsorAdminUser user)
        {
            // The formatted message puts the user's name into the resource text; the callback
            // receives the yes/no answer, and nothing is removed when the answer is no.
            await dialogService.ShowConfirmation(
                string.Format(MelriZo.Resx.AppResources.ConfirmRemoveSponsorAdmin, user.Name),
                MelriZo.Resx.AppResources.ConfirmRemoveSponsorAdminTitle,
                MelriZo.Resx.AppResources.ConfirmYesButton,
                MelriZo.Resx.AppResources.ConfirmNoButton,
                async (userResponse) =>
                {
                    if (userResponse)
                    {
                        try
                        {
                            this.BusyMessage = "Removing sponsor user...";
                            this.IsBusy = true;
                            // The admin list is reloaded from the server after the delete instead
                            // of removing the item locally, so the screen shows the server's
                            // state.
                            await this.sponsorCloudDataService.DeleteAdminUser(Parameter.Id, user.Id);
                            await LoadUserAdmins(true);
                        }
                        catch (ApplicationException aex)
                        {
                            await this.dialogService.ShowMessage(aex.Message, CoreUIResources.ApplicationErrorTitle, null);
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                            await dialogService.ShowMessage(MelriZo.Resx.AppResources.RemoveSponsorAdminError, CoreUIResources.ApplicationErrorTitle, null);
                        }
                        finally
                        {
                            this.IsBusy = false;
                        }
                    }
                });
        }

        /// <summary>
        /// Search for system users
        /// </summary>
        /// <returns></returns>
        private async Task SearchForUsers()
        {
            try
            {
                // SearchEmail is sent exactly as typed, and it is null if nothing was entered.
                var result = await this.userDataService.SearchUsers(SearchEmail);
                ObservableCollection<AdminUserSearchResultsViewModel> vms = new ObservableCollection<AdminUserSearchResultsViewModel>();
                // Each result is wrapped in its own row view model; the full list is built first
                // and then assigned once, so the bound list raises a single change.
                foreach (var item in result)
                {
                    vms.Add(new AdminUserSearchResultsViewModel(item));
                }
                UserSearchResults = vms;
            }
            catch (ApplicationException aex)
            {
                await this.dialogService.ShowMessage(aex.Message, CoreUIResources.ApplicationErrorTitle, null);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(MelriZo.Resx.AppResources.SearchSponsorUserError, CoreUIResources.ApplicationErrorTitle, null);
            }
        }

        /// <summary>
        /// Determines if the form is valid
        /// </summary>
        /// <returns>true if its valid</returns>
        private bool Validate()
        {
            // Only the IsValid flags are combined here; a false result makes SaveData skip the
            // save without showing any message.
            return (Name.IsValid && Phone.IsValid && Email.IsValid && Address.IsValid);
        }

        /// <summary>
        /// Selects a new sponsor logo.
        /// </summary>
        /// <returns>Task for awaiting.</returns>
        private async Task SelectSponsorLogo()
        {
            try
            {
                // A null media file means the user chose nothing, and in that case nothing
                // changes.
                MediaFile mediaFile = await this.cameraService.GetPhoto("Add Sponsor Logo Image");

                if (mediaFile != null)
                {
                    // The "-Editing" suffix keeps the picked photo apart from the sponsor's saved
                    // attachment name, for example "attachment-42-Editing" against
                    // "attachment-42", until SaveData makes it permanent.
                    string attachmentId = $"attachment-{Parameter.Id}-Editing";
                    string photoFileName = mediaFile.GetIdFileName(attachmentId);
                    // The returned path becomes the pending logo that SaveSponsorLogoImage reads;
                    // picking again replaces it, so only the last pick is saved.
                    sponsorLogoImageEditingName = await fileStorage.SaveApplicationPictureUnencrypted(mediaFile.Path, mediaFile.GetStreamWithImageRotatedForExternalStorage(), photoFileName);

                    // Load the thumbnail for display in the UI
                    string fullPhotoOnDeviceFilePath = fileStorage.GetPictureThumbnailFilename(sponsorLogoImageEditingName);

                    // The thumbnail path is worked out before the dispatch, and the Image
                    // assignment is moved to the main thread because it updates bound UI.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Image = ImageSource.FromFile(fullPhotoOnDeviceFilePath);
                    });
                }
            }
            catch (ApplicationException aex)
            {
                await this.dialogService.ShowMessage(aex.Message, CoreUIResources.ApplicationErrorTitle, null);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(MelriZo.Resx.AppResources.SelectSponsorLogoError, CoreUIResources.ApplicationErrorTitle, null);
            }
        }

        /// <summary>
        /// Save changes to the user's data.
        /// </summary>
        /// <returns>Task for awaiting requiring the result.</returns>
        public async Task<bool> SaveData()
        {
            // An invalid form or an unchanged one returns false without calling any service;
            // PageDisappearing ignores this result.
            if (Validate() && IsDirty)
            {
                // The logo is saved before the sponsor so that a newly uploaded file name can be
                // copied onto the sponsor record in the same Update call. Errors inside the logo
                // save are caught and shown there, so the sponsor fields still save when the logo
                // fails, without the logo's name.
                await SaveSponsorLogoImage();
                if (!string.IsNullOrEmpty(savedPhotoFileName))
                {
                    // The name is cleared after it is copied, so a later save without a new logo
                    // does not apply it again.
                    this.Parameter.PhotoFileName = savedPhotoFileName;
                    savedPhotoFileName = null;
                }

                // The edited values are written onto the same sponsor object that was passed in as
                // Parameter, not onto a copy.
                this.Parameter.Name = Name.Value;
                this.Parameter.Email = Email.Value;
                this.Parameter.PhoneNumber = Phone.Value;
                this.Parameter.Address = Address.Value;

                // Hydrate OwnerKey till EF Core 5
                this.Parameter.OwnerKey = this.Parameter.Id;
                // Exceptions from this Update are not caught here and reach the caller, unlike the
                // logo errors, which SaveSponsorLogoImage handles itself.
                await this.sponsorCloudDataService.Update(Parameter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Persist the edit image and create an attachment for the asset record
        /// </summary>
        /// <returns></returns>
        private async Task SaveSponsorLogoImage()
        {
            try
            {
                // The permanent attachment id has no "-Editing" suffix, and it is also the base of
                // the final file name.
                string attachmentId = $"attachment-{Parameter.Id}";

                // First check if there is an edit image that was changed.
                if (sponsorLogoImageEditingName != null)
                {
                    // Only the extension of the pending file is kept: a pending path ending in
                    // ".jpg" with sponsor id 42 gives the saved name "attachment-42.jpg".
                    FileInfo fileInfo = new FileInfo(sponsorLogoImageEditingName);
                    savedPhotoFileName = $"{attachmentId}{fileInfo.Extension}";
                    string savedPhotoFileNameFullPath = "";
                    // The pending file is opened read-only and its stream is disposed at the end
                    // of the using block, once the copy under the permanent name is done.
                    using (FileStream editFileStream = new FileStream(sponsorLogoImageEditingName, FileMode.Open, FileAccess.Read))
                    {
                        savedPhotoFileNameFullPath = await this.fileStorage.SaveApplicationPictureUnencrypted(sponsorLogoImageEditingName, editFileStream, savedPhotoFileName);
                    }

                    // Save the sponsor logo image to external storage
                    await this.fileStorage.SaveSponsorLogo(savedPhotoFileName);

                    // Clearing the pending name here, before the upload, means a failed upload is
                    // not retried from the pending file on the next save.
                    sponsorLogoImageEditingName = null;

                    // Now upload the file to blob storage
                    Stream localFileStream = this.fileStorage.GetFileStream(savedPhotoFileNameFullPath, false);

                    AttachmentUpload uploadResult = await this.attachmentBlobCloudService.UploadAttachment(savedPhotoFileName, localFileStream, Parameter.Id);
                    // The stream is disposed only after the upload returns; if UploadAttachment
                    // throws, this line is skipped.
                    localFileStream.Dispose();
                    if (!string.IsNullOrEmpty(uploadResult.ErrorMessage))
                    {
                        // Clearing the name on an upload error also skips the attachment record
                        // below and keeps SaveData from writing the name onto the sponsor.
                        savedPhotoFileName = null;
                        await dialogService.ShowMessage(uploadResult.ErrorMessage, "Upload Photo Error", null);
                    }
                }

                // Now set the attachment Filename to the saved image file name
                if (!string.IsNullOrEmpty(savedPhotoFileName))
                {
                    // Get-or-create: an existing attachment record for this sponsor gets the new
                    // file name, otherwise one is created with the fixed id, so each sponsor has
                    // at most one logo record under that id.
                    Attachment attachment = await this.attachmentCloudDataService.Get(attachmentId, Parameter.Id);
                    if (attachment != null)
                    {
                        attachment.Filename = savedPhotoFileName;
                        await this.attachmentCloudDataService.Update(attachment);
                    }
                    else
                    {
                        attachment = new Attachment
                        {
                            Filename = savedPhotoFileName,
                            OwnerKey = Parameter.Id,
                            Id = attachmentId
                        };
                        await this.attachmentCloudDataService.Create(attachment);
                    }
                }
            }
            catch (ApplicationException aex)
            {
                // A logo that failed to save is not named on the sponsor.
                savedPhotoFileName = null;
                await this.dialogService.ShowMessage(aex.Message, CoreUIResources.ApplicationErrorTitle, null);
            }
            catch (Exception ex)
            {
                savedPhotoFileName = null;
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(MelriZo.Resx.AppResources.SaveSponsorLogoError, CoreUIResources.ApplicationErrorTitle, null);
            }
        }

        /// <summary>
        /// Load the photo for this edit page.
        /// </summary>
        /// <returns></returns>
        public async Task LoadPhoto()
        {
            try
            {
                // Downloads only when the sponsor has a logo name and nothing is shown yet, so a
                // logo just picked in SelectSponsorLogo is not replaced by the stored one.
                if (Parameter?.PhotoFileName != null && Image == null)
                {
                    string photoFileName = Parameter?.PhotoFileName;
                    string fileNameFullPath = this.fileStorage.GetPictureFilePath(photoFileName);
                    this.fileStorage.DeleteFile(fileNameFullPath); // Delete the file so it will be redownloaded.

                    bool attachmentDownloaded = false;
                    // The stream is opened on the path of the file deleted just before, and
                    // disposed before the thumbnail step, so the thumbnail is made from the
                    // finished download.
                    using (Stream fileStream = this.fileStorage.GetFileStream(fileNameFullPath, true))
                    {
                        // Downloads by the fixed attachment id, not by the stored file name, which
                        // matches the id SaveSponsorLogoImage uses.
                        string attachmentId = $"attachment-{Parameter.Id}";

                        // Load the original file from blob storage
                        attachmentDownloaded = await this.attachmentBlobCloudService.DownloadAttachment(attachmentId, fileStream, Parameter.Id);
                    }

                    if (attachmentDownloaded)
                    {
                        // Generate thumbnail
                        string thumbnailFileName = await this.fileStorage.GeneratedPictureThumbnail(fileNameFullPath);

                        // A null thumbnail name leaves Image unset, so a later call to LoadPhoto
                        // downloads again.
                        if (thumbnailFileName != null)
                        {
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                Image = ImageSource.FromFile(thumbnailFileName);
                            });
                        }
                    }
                }
            }
            catch (ApplicationException aex)
            {
                await this.dialogService.ShowMessage(aex.Message, CoreUIResources.ApplicationErrorTitle, null);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(MelriZo.Resx.AppResources.LoadSponsorLogoError, CoreUIResources.ApplicationErrorTitle, null);
            }
        }

        #region IPageEventsViewModel implementation
        /// <summary>
        /// Nothing has to happen when the page appears; the loads are started by their public
        /// methods instead.
        /// </summary>
        public async Task PageAppearing() => await Task.CompletedTask;

        public async Task PageDisappearing()
        {
            // Leaving the page is the save point, and SaveData itself decides from Validate and
            // IsDirty whether anything is written.
            await SaveData();
        }
        #endregion

        #region INotifyPropertyChanged support

        /// <summary>
        /// Marks the data as changed and raises the property change notification.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = "")
        {
            // IsDirty is set before the notification is raised, so handlers that react to the
            // change already see the page as dirty.
            IsDirty = true;
            base.OnPropertyChanged(propertyName);
        }

        #endregion
    }
}
