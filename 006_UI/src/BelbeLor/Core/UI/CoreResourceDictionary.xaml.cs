using Xamarin.Forms.Xaml;
namespace BelbeLor.Core.UI
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CoreResourceDictionary : global::Xamarin.Forms.ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent loads the merged dictionaries that the styles' StaticResource keys
        /// resolve from.
        /// </summary>
        public CoreResourceDictionary() => InitializeComponent();
    }
}
