/*
 * Backs a XAML-declared resource dictionary that is compiled at build time and filled when
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeLor.Core.UI
{
    /// <summary>
    /// Font style resource dictionary
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontResourceDictionary : ResourceDictionary
    {
        public FontResourceDictionary()
        {
            // Loads the entries declared in the paired XAML; without this call the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
