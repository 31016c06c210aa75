/*
 * Shows a popup page, built from compiled XAML, whose bindings read from the view model given to
 * its constructor.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Sponsors.Edit
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditLicenseBundlePage : PopupPage
	{
        public AddEditLicenseBundlePage (AddEditLicenseBundleViewModel viewModel)
		{
			InitializeComponent ();

			BindingContext = viewModel;
		}
	}
}
