/*
 * Code-behind for a compiled XAML content view; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Tiles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TilesFlexView : ContentView
    {
        public TilesFlexView()
        {
            InitializeComponent();
        }
    }
}
