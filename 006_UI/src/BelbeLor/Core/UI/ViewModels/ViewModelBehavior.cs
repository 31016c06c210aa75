using System;
using Xamarin.Forms;
using BelbeLor.Core.UI;
using BelbeLor.Core.UI.Interfaces;
using BelbeLor.Core.UI.ViewModels;

namespace BelbeLor.Core.UI.ViewModels
{
    /// <summary>
    /// Class for handling navigation into view-model
    /// </summary>
    public static class ViewModelBehavior
    {
        /// <summary>
        /// Attached property for creating a new view-model
        /// </summary>
        public static readonly BindableProperty AttachViewModelToPageProperty =
                  BindableProperty.CreateAttached("AttachViewModelToPage", typeof(bool), typeof(ViewModelBehavior), false, propertyChanged: OnAttachViewModelToPageChanged);

        /// <summary>
        /// Get if the view-model is attached to the page
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static bool GetAttachViewModelToPage(BindableObject view)
        {
            return (bool)view.GetValue(AttachViewModelToPageProperty);
        }

        /// <summary>
        /// Set if the view-model is attached to the page
        /// </summary>
        /// <param name="view"></param>
        /// <param name="value"></param>
        public static void SetAttachViewModelToPage(BindableObject view, bool value)
        {
            view.SetValue(AttachViewModelToPageProperty, value);
        }

        private static void OnAttachViewModelToPageChanged(BindableObject view, object oldValue, object newValue)
        {
            // Only listen to page related events
            if (!(view is Page))
                return;

            var control = view as Page;

            // Set the property only when it changes. Setting true twice would attach the handlers
            // twice and run every page event twice.
            if ((bool)newValue)
            {
                control.Appearing += Page_Appearing;
                control.Disappearing += Page_Disappearing;

            }
            else
            {
                control.Appearing -= Page_Appearing;
                control.Disappearing -= Page_Disappearing;
            }
        }

        /// <summary>
        /// The handlers are async void, so the page does not wait for them, and an exception from
        /// the view model is not caught here.
        /// </summary>
        private static async void Page_Disappearing(object sender, EventArgs e)
        {
            var page = sender as Page;
            if (page != null)
            {
                // check if viewModel utilize the events from page
                var pageEventViewModel = page.BindingContext as IPageEventsViewModel;
                // The binding context is read when the event fires, so a view model assigned after
                // the property was set still receives the events.
                if (pageEventViewModel != null)
                {
                    // Page events call back
                    await pageEventViewModel.PageDisappearing();
                }
            }
        }

        private static async void Page_Appearing(object sender, EventArgs e)
        {
            var page = sender as Page;
            if (page != null)
            {
                // check if viewModel utilize the events from page
                var pageEventViewModel = page.BindingContext as IPageEventsViewModel;
                if (pageEventViewModel != null)
                {
                    // Page events call back
                    await pageEventViewModel.PageAppearing();
                }

                // Help is shown only after PageAppearing, so it appears after the page's own load
                // has finished.
                var pageHasHelpViewModel = page.BindingContext as IPageHasHelpViewModel;
                if (pageHasHelpViewModel != null)
                {
                    await pageHasHelpViewModel.ShowHelp();
                }
            }
        }
    }
}
