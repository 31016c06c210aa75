/*
 * Code-behind for a Xamarin.Forms content page whose XAML is compiled at build time.
 */
using System.Runtime.CompilerServices;
using MelriZo.UI.Main;

namespace MelriZo.UI.Settings
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
		public SettingsPage()
		{
			// Builds the XAML-declared controls, which must exist before anything touches them.
			InitializeComponent();
		}
    }
}
