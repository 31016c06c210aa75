/*
 * Backs a popup form that creates or edits one license bundle for a sponsor. The caller sets
 * SponsorId, the shared LicenseBundles collection and, for an edit, Id. Save then validates the
 * note and quantity, calls the sponsor cloud service, maps the returned bundle into a
 * SponsorLicenseBundleViewModel and puts it in the shared collection. The popup closes only after
 * that succeeds.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Validations;
using System.Windows.Input;
using Xamarin.Forms;
using AutoMapper;
using System.Linq;
using BelbeLor.Core.UI.ViewModels;
using BelbeLor.Core.UI;
using System.Collections.ObjectModel;
using MelriZo.Resx;
using Microsoft.AppCenter.Crashes;

namespace MelriZo.UI.Sponsors.Edit
{
    public class AddEditLicenseBundleViewModel : BaseViewModel
    {
        /// <summary>
        /// Both wrappers get their rules in AddValidations during construction; a wrapper later
        /// assigned through Quantity or Comment keeps only the rules it already carries.
        /// </summary>
        ValidatableObject<string> comment = new ValidatableObject<string>();
        ValidatableObject<int> quantity = new ValidatableObject<int>();
        private readonly ISponsorCloudDataService sponsorCloudDataService;
        private readonly IPopupNavigation popupNavigation;
        private readonly IDialogService dialogService;
        private readonly IMapper mapper;

        public AddEditLicenseBundleViewModel(ISponsorCloudDataService sponsorCloudDataService, 
                                             IPopupNavigation popupNavigation,
                                             IDialogService dialogService,
                                             IMapper mapper)
        {
            this.sponsorCloudDataService = sponsorCloudDataService;
            this.popupNavigation = popupNavigation;
            this.dialogService = dialogService;
            this.mapper = mapper;
            SaveCommand = new Command(async () => await Save());
            AddValidations();
        }

        public ICommand SaveCommand { get; }

        /// <summary>
        /// This is the caller's collection, and Save adds or replaces entries in it, so it must be
        /// set before saving.
        /// </summary>
        public ObservableCollection<SponsorLicenseBundleViewModel> LicenseBundles { get; set; }
        public string SponsorId { get; set; }
        /// <summary>
        /// A null Id makes Save create a new bundle; any other value makes it update the bundle
        /// with this Id.
        /// </summary>
        public string Id { get; set; }

        void AddValidations()
        {
            comment.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please add a note." });
            quantity.Validations.Add(new IntegerGreaterThanRule(0) { ValidationMessage = "Quantity needs to be greater than zero."});
        }

        public ValidatableObject<int> Quantity
        {
            get { return quantity; }
            set
            {
                if (!value.Equals(quantity))
                {
                    quantity = value;
                    OnPropertyChanged(nameof(Quantity));
                }
            }
        }

        public ValidatableObject<string> Comment
        {
            get { return comment; }
            set
            {
                if (!value.Equals(comment))
                {
                    comment = value;
                    OnPropertyChanged(nameof(Comment));
                }
            }
        }

        async Task Save()
        {
            try
            {
                IsBusy = true;
                BusyMessage = "Saving sponsor license bundle...";
                // The single & runs both Validate calls even when the first fails, so both fields
                // show their messages at once; with && an empty note would hide the quantity
                // error.
                if (comment.Validate() & quantity.Validate())
                {
                    if (Id == null)
                    {
                        var licenseBundle = await sponsorCloudDataService.AddLicenseBundle(SponsorId, quantity.Value, comment.Value);
                        var licenseBundleViewModel = mapper.Map<SponsorLicenseBundleViewModel>(licenseBundle);
                        LicenseBundles.Add(licenseBundleViewModel);
                    }
                    else
                    {
                        var licenseBundle = await sponsorCloudDataService.UpdateLicenseBundle(SponsorId, Id, quantity.Value, comment.Value);
                        // The entry is found by the Id the service returns; SingleOrDefault throws
                        // if two entries share it, which ends in the general catch below.
                        var previousVersion = LicenseBundles.SingleOrDefault(l => l.Id == licenseBundle.Id);
                        if (previousVersion != null)
                            LicenseBundles.Remove(previousVersion);
                        var licenseBundleViewModel = mapper.Map<SponsorLicenseBundleViewModel>(licenseBundle);
                        // The updated entry is appended, so an edited bundle moves to the end of
                        // the collection.
                        LicenseBundles.Add(licenseBundleViewModel);
                    }
                    // This is reached only when validation passed and the service call returned;
                    // otherwise the popup stays open for correction.
                    await popupNavigation.PopAsync();
                }
            }
            catch(ApplicationException ex)
            {
                // ApplicationException messages are shown as they are; this catch has to come
                // before the general Exception catch, which would otherwise take them.
                await dialogService.ShowMessage(ex.Message, CoreUIResources.ApplicationErrorTitle);
            }
            catch (Exception ex)
            {
                // Any other failure is reported to App Center and the user sees a generic
                // save-error text instead.
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(AppResources.SaveLicenseBundleError, CoreUIResources.ApplicationErrorTitle);
            }
            finally
            {
                // Runs on every path, including failed validation, so the busy state is always
                // cleared.
                IsBusy = false;
            }
        }
    }
}
