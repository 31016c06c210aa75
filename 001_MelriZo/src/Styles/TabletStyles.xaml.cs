/*
 * Defines a compiled XAML resource dictionary and exposes one shared instance created when the
 * type initializes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.Styles {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabletStyles : ResourceDictionary {
        
        /// <summary>
        /// Only this class can replace the instance; constructing another yields a separate
        /// dictionary.
        /// </summary>
        public static TabletStyles SharedInstance { get; private set; } = new TabletStyles();

        public TabletStyles() => InitializeComponent();
    }
}
