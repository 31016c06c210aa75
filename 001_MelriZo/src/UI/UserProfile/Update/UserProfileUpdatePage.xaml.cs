/*
 * Code-behind for the profile update page, a ContentPage that only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.UserProfile.Update
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserProfileUpdatePage : ContentPage
	{
		public UserProfileUpdatePage ()
		{
			InitializeComponent ();
		}
	}
}
