/*
 * Code-behind for a XAML page whose constructor only loads the compiled markup through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeLor.Core.Validations;

namespace MelriZo.UI.Registration.Enter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnterRegistrationCodePage : ContentPage
	{
		public EnterRegistrationCodePage ()
		{
			InitializeComponent ();
		}
	}
}
