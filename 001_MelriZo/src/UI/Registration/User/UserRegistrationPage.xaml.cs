/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Registration.User
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserRegistrationPage : ContentPage
	{
		public UserRegistrationPage()
		{
			// Builds the XAML-defined controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
