/*
 * Code-behind for a content page whose only work is loading its compiled XAML layout.
 */
using MelriZo.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Acknowledge
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcknowledgePage : ContentPage
    {

        public AcknowledgePage()
        {
            // Without this call, the controls declared in the page's XAML are never created.
            InitializeComponent();
        }
    }
}
