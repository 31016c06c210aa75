using System;
using MelriZo.Resx;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeLor.Core.Data.Models;

namespace MelriZo.UI.Sponsors.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminUsersView : ContentView
    {
        /// <summary>
        /// Null whenever the BindingContext is not an EditSponsorPageViewModel; the hold handler
        /// dereferences it without a check.
        /// </summary>
        public EditSponsorPageViewModel ViewModel => BindingContext as EditSponsorPageViewModel;

        public AdminUsersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// async void, so exceptions from the action sheet or deletion are not returned to the
        /// caller.
        /// </summary>
        private async void SfListView_OnItemHolding(object sender, ItemHoldingEventArgs e)
        {
            // If we don't have more than 1 user
            // Do not allow deletion of the only one user present.
            if (!(ViewModel.AdminUsers?.Count > 1))
            {
                return;
            }

            var item = e.ItemData;
            // Items other than SponsorAdminUser are ignored, so no action sheet appears for them.
            if (!(item is SponsorAdminUser userToEdit))
            {
                return;
            }

            // Show Action Sheet:
            var actionResult = await Application.Current.MainPage.DisplayActionSheet(
                string.Format(AppResources.AdminUserActionSheetTitle, userToEdit.Name),
                BelbeLor.Core.Resources.CoreResources.Cancel,
                AppResources.DeleteAdminUser);

            // Cancel, or dismissing the sheet, returns a different result, so only an explicit
            // delete choice removes the user.
            if (actionResult != AppResources.DeleteAdminUser)
            {
                return;
            }

            await ViewModel.DeleteAdminUser(userToEdit);
        }
    }
}
