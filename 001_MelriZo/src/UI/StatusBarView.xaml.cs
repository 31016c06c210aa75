/*
 * XAML content view whose code-behind just loads its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusBarView : ContentView
    {
        public StatusBarView()
        {
            InitializeComponent();
        }
    }
}
