/*
 * Backs a sponsor list page. The search command sends the entered text to the cloud data service
 * and refills the bound Sponsors collection in place. The other commands go back, open the find
 * page to add a sponsor, or open the edit page for a tapped sponsor. The busy flag is set before
 * the search call and cleared in finally, so it is reset even when the call fails. Failures are
 * only reported to App Center Crashes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using MelriZo.UI.Sponsors.Edit;
using MelriZo.UI.Sponsors.Find;

using Microsoft.AppCenter.Crashes;

using Syncfusion.ListView.XForms;

using Xamarin.Forms;

using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;

using MelriZo.Services.Interfaces;

namespace MelriZo.UI.Sponsors.List
{
    public class SponsorsListPageViewModel : BaseDataPageViewModel, IPageViewModel
    {
        private string searchText;
        private ObservableCollection<Sponsor> sponsors = new ObservableCollection<Sponsor>();

        public SponsorsListPageViewModel(IDialogService dialogService, INavigationService navigationService, ISponsorCloudDataService sponsorCloudDataService) : base(dialogService)
        {
            BackCommand = navigationService.BackCommand;
            SearchCommand = new Command(
                async () =>
                    {
                        IsBusy = true;
                        BusyMessage = "Searching sponsors...";

                        try
                        {
                            // A null SearchText goes through as the dictionary value under the
                            // "searchText" key.
                            var searchParams = new Dictionary<string, string>() { { "searchText", this.SearchText } };

                            // If GetList throws, the catch runs before Clear, so the current list
                            // stays as it was.
                            var sponsors = await sponsorCloudDataService.GetList(searchParams);
                            // The existing collection is emptied and refilled rather than
                            // replaced, so bindings see item changes and Sponsors itself raises no
                            // property change.
                            this.Sponsors.Clear();
                            foreach (var sp in sponsors)
                            {
                                this.Sponsors.Add(sp);
                            }
                        }
                        catch (Exception ex)
                        {
                            Crashes.TrackError(ex);
                        }
                        finally
                        {
                            IsBusy = false;
                        }
                    });
            AddSponsorCommand = new Command(() => { navigationService.Navigate<FindSponsorPageViewModel>(true); });
            SponsorTappedCommand = new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(
                (eventArgs) =>
                {
                    // The `as` cast gives null when the tapped item is not a Sponsor, and that
                    // null is passed to the edit page.
                    navigationService.Navigate<EditSponsorPageViewModel, Sponsor>(eventArgs.ItemData as Sponsor, true);
                });
        }

        public Command SearchCommand { get; }

        public Command BackCommand { get; }

        public Command AddSponsorCommand { get; }

        public Command SponsorTappedCommand { get; }

        public ObservableCollection<Sponsor> Sponsors
        {
            get => this.sponsors;
            set
            {
                // ObservableCollection does not override Equals, so only the same instance is
                // skipped; a new collection with equal items still notifies.
                if (!value.Equals(this.sponsors))
                {
                    this.sponsors = value;
                    this.OnPropertyChanged(nameof(Sponsors));
                }
            }
        }

        public string SearchText
        {
            get => this.searchText;
            set
            {
                // Notifies on every set, even when the text is unchanged.
                this.searchText = value;
                this.OnPropertyChanged(nameof(this.SearchText));
            }
        }

        /// <summary>
        /// Nothing is loaded here, so the list stays empty until a search runs.
        /// </summary>
        protected override async Task LoadPage()
        {
            await Task.CompletedTask;
        }
    }
}
