/*
 * Code-behind for an edit page that briefly pulses a newly added field editor. When a child is
 * added while the page's view model has AddingCustomField set, and that child is an editor view
 * bound to a field view model, its scale is animated. The flag is then cleared for any added
 * child, so at most one pending add is animated.
 */
using System;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using BelbeLor.Core.UI;
using BelbeLor.Core.UI.ViewModels;

namespace MelriZo.UI.Edit
{
    public partial class EditPage : ContentPage
    {
        public EditPage()
        {
            InitializeComponent();
        }

        private async void Element_OnChildAdded(object sender, ElementEventArgs e)
        {
            var context = BindingContext;

            if (context is EditPageViewModel pageViewModel)
            {
                if (pageViewModel.AddingCustomField && e.Element.BindingContext is Views.EditFieldViewModel)
                {
                    var elem = e.Element;

                    if (elem is Views.EditFieldEditorView view)
                    {
                        // The flag is cleared before the animation, so a child added meanwhile
                        // does not pulse too.
                        pageViewModel.AddingCustomField = false;

                        // add an animation for that field view appearing

                        await view.ScaleTo(0.9, 200u, Easing.Linear);
                        await view.ScaleTo(1.1, 200u, Easing.Linear);
                        await view.ScaleTo(0.9, 200u, Easing.Linear);
                        await view.ScaleTo(1, 200u, Easing.Linear);

                        // Any horizontal offset is cleared once the pulse ends.
                        view.TranslationX = 0;
                    }
                }

                // Reached for every added child, so an unrelated child added first also cancels
                // the pending pulse.
                pageViewModel.AddingCustomField = false;

            }
        }
    }
}
