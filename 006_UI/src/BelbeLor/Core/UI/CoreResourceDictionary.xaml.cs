/*
 * Loads its XAML-defined resources when constructed, with the XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;
namespace BelbeLor.Core.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoreResourceDictionary : Xamarin.Forms.ResourceDictionary
    {
        public CoreResourceDictionary() => InitializeComponent();
    }
}
