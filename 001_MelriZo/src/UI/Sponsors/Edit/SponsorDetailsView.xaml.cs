/*
 * Code-behind for a content view whose XAML markup is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Sponsors.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SponsorDetailsView : ContentView
    {
        public SponsorDetailsView()
        {
            // Builds the XAML-declared controls, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
