using System;
using MelriZo.UX;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using BelbeLor.Core.UI;
using BelbeLor.Core.UI.Behaviors;
using BelbeLor.Core.UI.Controls;

namespace MelriZo.UI.Sponsors.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAdminUserPage : PopupPage
    {
        /// <summary>
        /// Read from BindingContext on each use rather than stored, and null when the bound object
        /// is not an EditSponsorPageViewModel.
        /// </summary>
        public EditSponsorPageViewModel ViewModel => BindingContext as EditSponsorPageViewModel;

        public AddAdminUserPage(EditSponsorPageViewModel vm)
        {
            InitializeComponent();
            // The popup binds to the view model the caller passes in, so taps act on that same
            // instance.
            BindingContext = vm;
        }

        private async void SfListView_OnItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // Tapped items of any other type are ignored, and only the wrapped Result reaches the
            // view model.
            if (e.ItemData is AdminUserSearchResultsViewModel vm)
            {
                await ViewModel.AdminUserSearchResultTap(vm.Result);
            }
        }
    }
}
