/*
 * Page code-behind whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Sponsors.List
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SponsorsListPage : ContentPage
    {
        public SponsorsListPage()
        {
            // Builds the XAML-defined content.
            InitializeComponent();
        }
    }
}
