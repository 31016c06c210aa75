/*
 * A Xamarin.Forms view built from compiled XAML that shows itself only while it has a binding
 * context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Tiles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TileView : ContentView
    {
        public TileView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Visibility is recomputed on each context change, so setting the context to null
            // hides the view and assigning any object shows it again.
            this.IsVisible = BindingContext != null;
        }
    }
}
