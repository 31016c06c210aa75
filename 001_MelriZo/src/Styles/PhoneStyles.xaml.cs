/*
 * Wraps build-time-compiled XAML styles, exposing one shared instance.
 */
using Xamarin.Forms.Xaml;

namespace MelriZo.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneStyles
    {
        public PhoneStyles()
        {
			InitializeComponent();
        }

        /// <summary>
        /// Built once at type initialization; every access returns that same object.
        /// </summary>
        public static PhoneStyles SharedInstance { get; } = new PhoneStyles();
    }
}
