/*
 * Code-behind for the view the selector uses for read-only label fields; it only loads its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Edit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelFieldView : ContentView
    {
        public LabelFieldView()
        {
            InitializeComponent();
        }
    }
}
