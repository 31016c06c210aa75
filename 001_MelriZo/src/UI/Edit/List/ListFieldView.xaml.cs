/*
 * Code-behind for a XAML content view whose constructor only loads its compiled markup through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Edit.List
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListFieldView : ContentView
    {
        public ListFieldView()
        {
            InitializeComponent();
        }
    }
}
