using System;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;

namespace MelriZo.UI.Sponsors.Edit
{
    public partial class EditSponsorPage
    {
        public EditSponsorPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read from BindingContext on every access, so it reflects whichever view model is bound
        /// when a tab changes; any other binding type yields null.
        /// </summary>
        EditSponsorPageViewModel ViewModel => BindingContext as EditSponsorPageViewModel;

        /// <summary>
        /// Loads a tab's data only when that tab is selected, and again on every later selection;
        /// index 0 and indexes above 3 load nothing.
        /// </summary>
        async void SfTabView_OnSelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            switch (e.Index)
            {
                case 1:
                    await ViewModel.LoadPhoto();
                    break;

                case 2:
                    await ViewModel.LoadUserAdmins(false);
                    break;

                case 3:
                    await ViewModel.LoadLicenseBundles();
                    break;
            }
        }
    }
}
