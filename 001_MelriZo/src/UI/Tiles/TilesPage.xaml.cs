/*
 * Code-behind for a content page; its constructor only loads the markup.
 */
using Xamarin.Forms;

namespace MelriZo.UI.Tiles
{
    public partial class TilesPage : ContentPage
    {
        public TilesPage()
        {
            InitializeComponent();
        }
    }
}
