/*
 * Backs a resource dictionary defined in XAML, which XamlCompilation compiles ahead of time.
 */
using Xamarin.Forms.Xaml;

namespace BelbeLor.Core.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorResourceDictionary : Xamarin.Forms.ResourceDictionary
    {
        public ColorResourceDictionary()
        {
            // Loads the dictionary's entries from its XAML markup.
            InitializeComponent(); // from Xaml
        }
    }
}
