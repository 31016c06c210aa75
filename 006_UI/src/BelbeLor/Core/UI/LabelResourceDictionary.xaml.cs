/*
 * Code-behind for a build-time compiled XAML resource dictionary, filled when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLor.Core.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelResourceDictionary : ResourceDictionary
    {
        public LabelResourceDictionary()
        {
            // Loads the entries declared in XAML; skipping it would leave the dictionary empty.
            InitializeComponent();
        }
    }
}
