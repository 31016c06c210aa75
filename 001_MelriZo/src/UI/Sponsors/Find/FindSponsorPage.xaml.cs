/*
 * Keeps a map and a sponsor list in step with the page's view model: map-centering messages move
 * the map, and selection changes scroll the list to the chosen sponsor.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using BelbeLor.Core.UI.Controls;
namespace MelriZo.UI.Sponsors.Find {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindSponsorPage : ContentPage {
        private FindSponsorPageViewModel ViewModel => BindingContext as FindSponsorPageViewModel;

        public FindSponsorPage() {
            InitializeComponent();
            // A null source accepts "center-map" messages from any view model of this type.
            MessagingCenter.Subscribe<FindSponsorPageViewModel, Position>(
                this, "center-map", (vm, mapCenter) => {
                    // Shows a 5-mile radius around the sent position.
                    MapControl.MoveToRegion(MapSpan.FromCenterAndRadius(mapCenter, Distance.FromMiles(5)));
                }, null);
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(ViewModel.SelectedSponsor)) {
                int index = ViewModel.Sponsors.Result.IndexOf(ViewModel.SelectedSponsor);

                // The cast yields null for other layout managers, so no scroll happens.
                var layout = SponsorsList.LayoutManager as Syncfusion.ListView.XForms.LinearLayout;
                layout?.ScrollToRowIndex(index, false);
            }
        }

        private void FindSponsorPage_OnAppearing(object sender, EventArgs e) {
            // Runs on every Appearing; the handler is removed first, so it is added only once.
            ViewModel.PropertyChanged -= VmOnPropertyChanged;
            ViewModel.PropertyChanged += VmOnPropertyChanged;
            // The handler is attached first, so selection changes raised here are seen.
            ViewModel.PageAppearing();
        }
    }
}
