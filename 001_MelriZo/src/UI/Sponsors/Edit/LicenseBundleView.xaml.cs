/*
 * Shows a sponsor's license bundles, and on a long press of a bundle opens an action sheet whose
 * edit option passes that bundle to the page's view model for editing.
 */
using MelriZo.Resx;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeLor.Core.Resources;

namespace MelriZo.UI.Sponsors.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicenseBundleView : ContentView
    {
        public LicenseBundleView()
        {
            InitializeComponent();
        }

        private async void LicenseBundleListView_OnItemHolding(object sender, Syncfusion.ListView.XForms.ItemHoldingEventArgs e)
        {
            // The hard cast requires the binding context to be the edit sponsor view model; any
            // other context throws.
            EditSponsorPageViewModel vm = (EditSponsorPageViewModel)BindingContext;
            if (vm.CanEditLicenses)
            {
                // A null list makes the lifted comparison false, so holding with zero or one
                // bundle does nothing.
                if (vm.LicenseBundles?.Count > 1)
                {
                    SponsorLicenseBundleViewModel licenseBundleToEdit = e.ItemData as SponsorLicenseBundleViewModel;
                    if (licenseBundleToEdit != null)
                    {
                        // The sheet returns the tapped button's text, so the choice is found by
                        // matching resource strings; cancelling does nothing.
                        string optionSelected = await Application.Current.MainPage.DisplayActionSheet(AppResources.LicenseBundleTitle, CoreResources.Cancel, null, AppResources.EditLicenseBundle);
                        if (optionSelected == AppResources.EditLicenseBundle)
                        {
                            await vm.EditLicense(licenseBundleToEdit);
                        }
                    }
                }
            }
        }
    }
}
