/*
 * Popup page whose content is defined in its XAML, compiled at build time.
 */
namespace MelriZo.UI.PrintOptions
{
	using Xamarin.Forms.Xaml;
	using Rg.Plugins.Popup.Pages;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrintOptionsPage : PopupPage
	{
		public PrintOptionsPage()
		{
			// Builds the controls declared in the XAML.
			this.InitializeComponent();
		}
	}
}
