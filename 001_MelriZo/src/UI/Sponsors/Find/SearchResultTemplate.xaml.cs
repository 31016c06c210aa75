/*
 * Code-behind for a content view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Sponsors.Find
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResultTemplate : ContentView
    {
        public SearchResultTemplate()
        {
            // Builds the children declared in XAML; without this call the view stays empty.
            InitializeComponent ();
        }
    }
}
