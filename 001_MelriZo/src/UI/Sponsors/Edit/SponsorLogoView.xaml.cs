/*
 * Code-behind for a content view compiled from XAML; the constructor only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Sponsors.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SponsorLogoView : ContentView
    {
        public SponsorLogoView()
        {
            InitializeComponent();
        }
    }
}
