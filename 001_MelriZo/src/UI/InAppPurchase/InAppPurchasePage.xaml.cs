/*
 * A Xamarin.Forms page whose layout is declared in XAML and compiled ahead of time, as the
 * XamlCompilation attribute requests.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeLor.Core.UI.ViewModels;
using Autofac;
using Xamarin.Forms.Internals;
using BelbeLor.Core.UI;

namespace MelriZo.UI.InAppPurchase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InAppPurchasePage : ContentPage
    {
		#region Constructors
		public InAppPurchasePage()
        {
            // Builds the XAML layout; any elements named in XAML stay null until this call runs.
            InitializeComponent();
        }
        #endregion
    }
}
