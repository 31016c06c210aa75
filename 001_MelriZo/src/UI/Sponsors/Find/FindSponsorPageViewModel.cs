/*
 * Backs a page that searches for sponsors, either around the device's GPS position or near a typed
 * address, and shows them both as a list and as map pins. LoadPage asks for location permission,
 * centres the map and starts the first GPS search. Each search runs SearchForSponsor inside a
 * NotifyTask that is stored in Sponsors, and it replaces CustomPins as a side effect. Tapping a
 * list item asks for confirmation, creates the sponsor through the cloud data service and then
 * pops the page. PlaceTypeColorConverter colours pins or items by whether the place is registered.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AppCenter.Crashes;
using Nito.Mvvm;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using MelriZo.Services.Interfaces;
using Xamarin.Essentials;
using BelbeLor.Core;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.UI;
using BelbeLor.Core.UI.Controls;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace MelriZo.UI.Sponsors.Find
{
    /// <summary>
    /// Binds list, map and search fields for the find-sponsor page and turns user actions into
    /// place searches or sponsor creation.
    /// </summary>
    public class FindSponsorPageViewModel : BaseDataPageViewModel, IPageViewModel
    {

        #region Read-Only Properties

        private readonly IDialogService dialogService;
        private readonly INavigationService navigationService;
        private readonly IMapper mapper;
        private readonly IGeoLocatorService geoLocatorService;
        private readonly IPlacesDataService placesDataService;
        private readonly ISponsorCloudDataService sponsorCloudDataService;

        #endregion

        #region Constructor

        public FindSponsorPageViewModel(IDialogService dialogService, INavigationService navigationService,
            IMapper mapper, IGeoLocatorService geoLocatorService, IPlacesDataService placesDataService, ISponsorCloudDataService sponsorCloudDataService) : base(dialogService)
        {
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.mapper = mapper;
            this.geoLocatorService = geoLocatorService;
            this.placesDataService = placesDataService;
            this.sponsorCloudDataService = sponsorCloudDataService;

            // The back command comes from the navigation service rather than being built here, so
            // back behaviour matches the rest of the app.
            BackCommand = navigationService.BackCommand;
            ShowSearchCommand = new Command(() => { ShowSearchOptions = !ShowSearchOptions; });
            ItemTappedCommand = new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnItemTapped);
            // An empty or null address means a search around the current GPS position, and any
            // typed text means an address search. For example, AddressSearch "" gives useLocation
            // true. NameSearch is passed along in both cases.
            SearchWithLocationCommand = new Command(() =>
            {
                var useLocation = string.IsNullOrEmpty(AddressSearch);
                // Assigning a new NotifyTask replaces the previous one, so bindings observe the
                // latest search even if an earlier one is still running.
                Sponsors = NotifyTask.Create(SearchForSponsor(useLocation));
            });
        }

        #endregion

        #region Commands

        public Command ShowSearchCommand { get; }

        public Command BackCommand { get; }

        public Command SearchWithLocationCommand { get; }

        /// <summary>
        /// Unlike the other commands, this one has a public setter, so it can be replaced after
        /// construction.
        /// </summary>
        public Command<Syncfusion.ListView.XForms.ItemTappedEventArgs> ItemTappedCommand { get; set; }

        #endregion

        #region Bound Properties

        private bool showSearchOptions;

        public bool ShowSearchOptions
        {
            get => showSearchOptions;
            set
            {
                if (!Equals(value, showSearchOptions))
                {
                    showSearchOptions = value;
                    OnPropertyChanged();
                }
            }
        }

        private SponsorSearchResultsViewModel selectedSponsor;

        public SponsorSearchResultsViewModel SelectedSponsor
        {
            get => selectedSponsor;
            set
            {
                if (!Equals(value, selectedSponsor))
                {
                    selectedSponsor = value;
                    OnPropertyChanged();
                }
            }
        }

        private NotifyTask<IList<SponsorSearchResultsViewModel>> sponsors;

        /// <summary>
        /// No equality check here. Every assignment raises PropertyChanged so the view rebinds to
        /// the new task.
        /// </summary>
        public NotifyTask<IList<SponsorSearchResultsViewModel>> Sponsors
        {
            get => sponsors;
            set
            {
                sponsors = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<CustomPin> customPins;

        /// <summary>
        /// SearchForSponsor assigns a whole new collection per search rather than editing it, so
        /// this setter's PropertyChanged is what refreshes the map.
        /// </summary>
        public ObservableCollection<CustomPin> CustomPins
        {
            get => customPins;
            set
            {
                customPins = value;
                OnPropertyChanged();
            }
        }

        private CustomPin selectedPin;

        /// <summary>
        /// Setting a pin marks the matching list entry as selected by comparing Ids, and clears
        /// IsSelected on all the others. This setter raises no PropertyChanged for SelectedPin
        /// itself. When no Id matches, SelectedSponsor keeps its earlier value.
        /// </summary>
        public CustomPin SelectedPin
        {
            get => selectedPin;
            set
            {
                selectedPin = value;

                // The null checks skip syncing while no search task or result list is available.
                if (Sponsors?.Result != null)
                {
                    foreach (var sponsor in Sponsors.Result)
                    {
                        sponsor.IsSelected = sponsor.Id == value?.Id;
                        if (sponsor.IsSelected)
                            SelectedSponsor = sponsor;
                    }
                }
            }
        }

        private string nameSearch;

        public string NameSearch
        {
            get => nameSearch;
            set
            {
                if (nameSearch != value)
                {
                    nameSearch = value;
                    OnPropertyChanged();
                }
            }
        }

        private string addressSearch;

        public string AddressSearch
        {
            get => addressSearch;
            set
            {
                if (addressSearch != value)
                {
                    addressSearch = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        #region Overridden Functions

        /// <summary>
        /// Permission flow: check the current status, show the rationale message if the platform
        /// asks for one, request permission, and then act on the final status. If access is denied,
        /// only a message is shown and Sponsors stays unset, so the list has no task to bind to.
        /// </summary>
        protected override async Task LoadPage()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                // The rationale message is awaited before the request, so the explanation appears
                // ahead of the system prompt.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                {
                    await dialogService.ShowMessage(
                        "This application needs your location to find and map insurance agents.  Please allow this access when prompted.",
                        "Need GPS Location");
                }

                status = await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();
            }

            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                var location = await geoLocatorService.GetCurrentPosition();
                if (location != null)
                {
                    var position = new Position(location.Latitude, location.Longitude);
                    // Receivers subscribed to "center-map" with this sender type get the position.
                    // If no position is available, the map is simply not centred, but the search
                    // below still runs.
                    MessagingCenter.Send(this, "center-map", position);
                }

                // The first search always uses GPS here, whatever is in AddressSearch.
                Sponsors = NotifyTask.Create(SearchForSponsor(true));
            }
            else
            {
                await dialogService.ShowMessage("This application needs your location to find and map insurance agents.  You will need to enable this permission before the search functionality will work.", "Need GPS Location");
            }

        }

        /// <summary>
        /// Runs as async void from the command, so exceptions raised before the confirmation
        /// callback are not observed by any caller. Taps on items that are not
        /// SponsorSearchResultsViewModel are ignored.
        /// </summary>
        private async void OnItemTapped(Syncfusion.ListView.XForms.ItemTappedEventArgs eventArgs)
        {
            var item = eventArgs.ItemData;

            var selectedSponsor = item as SponsorSearchResultsViewModel;
            if (selectedSponsor != null)
            {
                // The answer arrives through the callback. A "No" answer does nothing. A "Yes"
                // answer maps the search result's Id, Name, Vicinity and PhotoReference onto a new
                // Sponsor.
                await dialogService.ShowConfirmation(string.Format(Resx.AppResources.AddSponsorPrompt, selectedSponsor.Name), 
                    Resx.AppResources.AddSponsorTitle, 
                    Resx.AppResources.Yes,
                    Resx.AppResources.No,
                    async answer =>
                {
                    try
                    {
                        //If answer was no - do nothing.
                        if (answer)
                        {
                            //Create Data Object
                            var newSponsor = new Sponsor
                            {
                                GooglePlaceId = selectedSponsor.Id,
                                Name = selectedSponsor.Name,
                                Address = selectedSponsor.Vicinity,
                                CompanyPhotoReference = selectedSponsor.PhotoReference
                            };
                            //Create in Cloud
                            newSponsor = await sponsorCloudDataService.Create(newSponsor);
                            // The page pops only when the service returns a sponsor. A null result
                            // leaves the user on the page with no message.
                            if (newSponsor != null)
                            {
                                //Navigate back
                                await navigationService.Pop();
                            }
                        }
                    }
                    catch (ApplicationException ex)
                    {
                        // ApplicationException messages are shown to the user as they are. Any
                        // other exception is reported to App Center and replaced by a generic
                        // message.
                        await dialogService.ShowMessage(ex.Message, CoreUIResources.ApplicationErrorTitle);
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);

                        await dialogService.ShowMessage(
                            Resx.AppResources.AddSponsorError,
                            CoreUIResources.ApplicationErrorTitle);
                    }

                });
            }
        }

        /// <summary>
        /// Builds pins and list entries from one place search. Pins are made directly from the raw
        /// results, and list entries through AutoMapper, so both carry the same Ids that
        /// SelectedPin matches on. On any caught exception, the error is shown and an empty list is
        /// returned. IsBusy is cleared in the finally block on every path.
        /// </summary>
        private async Task<IList<SponsorSearchResultsViewModel>> SearchForSponsor(bool useGps)
        {
            var pins = new ObservableCollection<CustomPin>();
            IList<SponsorSearchResultsViewModel> sponsorsSearchResults = new List<SponsorSearchResultsViewModel>();

            try
            {
                IsBusy = true;

                IList<PlacesSearchResults> searchResults;

                if (useGps)
                {
                    var location = await geoLocatorService.GetCurrentPosition();

                    // With no GPS fix, this returns an empty list before CustomPins is reassigned,
                    // so the map keeps the previous search's pins. The finally block still resets
                    // IsBusy.
                    if (location == null) return new List<SponsorSearchResultsViewModel>();

                    searchResults =
                        await placesDataService.FindSponsors(NameSearch, location.Latitude, location.Longitude);
                }
                else
                {
                    searchResults = await placesDataService.FindSponsors(NameSearch, AddressSearch);
                }

                foreach (var result in searchResults)
                {
                    pins.Add(new CustomPin
                    {
                        Id = result.Id,
                        Label = result.Name,
                        Position = new Position(result.Latitude, result.Longitude),
                        IsRegistered = result.IsRegistered
                    });
                }

                // This needs an AutoMapper mapping from PlacesSearchResults to
                // SponsorSearchResultsViewModel to be configured elsewhere in the app.
                sponsorsSearchResults = mapper.Map<IList<PlacesSearchResults>, IList<SponsorSearchResultsViewModel>>(searchResults);
            }
            catch (ApplicationException ex)
            {
                await dialogService.ShowMessage(ex.Message, CoreUIResources.ApplicationErrorTitle);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await dialogService.ShowMessage(Resx.AppResources.SponsorSearchError, CoreUIResources.ApplicationErrorTitle);
            }
            finally
            {
                IsBusy = false;
            }

            //Set the search results
            CustomPins = pins;
            // The list is returned to the NotifyTask and becomes Sponsors.Result when the task
            // completes.
            return sponsorsSearchResults;
        }

        #endregion


    }

    /// <summary>
    /// A one-way converter from a registration flag to one of two fixed colours.
    /// </summary>
    public class PlaceTypeColorConverter : IValueConverter
    {
        readonly Color registeredColor = Color.FromHex("#4C6DA9");
        readonly Color notRegisteredColor = Color.FromHex("#FF9933");

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool isRegistered)
            {
                return isRegistered ? registeredColor : notRegisteredColor;
            }
            // Any value that is not a bool, including null, gets the not-registered colour.
            return notRegisteredColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack returns null, so this converter only works in one-way bindings.
            return null;
        }
    }
}
