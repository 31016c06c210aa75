/*
 * Code-behind for a yes/no edit field view, which only loads its compiled XAML layout.
 */
using MelriZo.Models.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI.Edit.YesNo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YesNoFieldView : ContentView
    {
        public YesNoFieldView()
        {
            InitializeComponent();
        }
    }
}
