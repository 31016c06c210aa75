/*
 * Maps horizontal swipes on this view to stepping through attachments on the view model held in
 * its BindingContext.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelbeLor.Core.Data;

namespace MelriZo.UI.Edit.Attachments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentsFieldView : ContentView
    {
        /////////////////
        /// CONSTRUCTOR
        /////////////////

        public AttachmentsFieldView()
        {
            InitializeComponent();
        }

        ////////////////
        /// PROPERTIES
        ////////////////

        private AttachmentsFieldViewModel ViewModel => BindingContext as AttachmentsFieldViewModel;

        //////////////
        /// METHODS
        //////////////

        private void OnSwiped(object sender, SwipedEventArgs e)
        {
            // A left swipe moves forward, like turning a page; the BindingContext must already be
            // an AttachmentsFieldViewModel, since the cast yields null otherwise.
            if (e.Direction == SwipeDirection.Left)
            {
                ViewModel.NextAttachment();
            }

            // Up and down swipes match neither check and are ignored.
            if (e.Direction == SwipeDirection.Right)
            {
                ViewModel.PreviousAttachment();
            }
        }
    }
}
