/*
 * Code-behind for the onboarding profile page; it only loads its compiled XAML layout.
 */
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.UserProfile.Onboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserProfileOnboardPage
	{
		public UserProfileOnboardPage ()
		{
			InitializeComponent ();
		}
	}
}
