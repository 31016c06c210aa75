using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.About
{
    /// <summary>
    /// View which contains app about
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        /// <summary>
        /// An object that is instance of <see cref="AboutPage"/>  
        /// </summary>
        public AboutPage()
        {
            // Builds the XAML-declared controls; the page's BindingContext is not set here, so the
            // bindings stay empty until one is assigned.
            InitializeComponent();
        }
    }

}
