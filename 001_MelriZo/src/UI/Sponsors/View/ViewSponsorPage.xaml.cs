/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Sponsors.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewSponsorPage : ContentPage
    {
        public ViewSponsorPage ()
        {
            // Builds the XAML-defined controls; without this call the page renders empty.
            this.InitializeComponent ();
        }
    }
}
