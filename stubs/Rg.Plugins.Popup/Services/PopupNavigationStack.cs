// Stands in for Rg.Plugins.Popup's popup stack, which is not served: pushed pages join the app, appear and animate in; popped ones animate out, disappear and leave it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    internal class PopupNavigationStack : IPopupNavigation
    {
        private readonly List<PopupPage> pages = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => pages.AsReadOnly();

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (pages.Contains(page))
            {
                throw new InvalidOperationException("The popup page is already shown.");
            }

            var animation = animate ? page.Animation : null;
            page.Parent = Application.Current;
            animation?.Preparing(page.Content, page);
            pages.Add(page);
            page.SendAppearing();
            if (animation != null)
            {
                await animation.Appearing(page.Content, page);
            }
        }

        public Task PopAsync(bool animate = true)
        {
            if (pages.Count == 0)
            {
                throw new InvalidOperationException("No popup page is shown.");
            }

            return RemoveAsync(animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (pages.Count > 0)
            {
                await RemoveAsync(animate);
            }
        }

        private async Task RemoveAsync(bool animate)
        {
            var page = pages[pages.Count - 1];
            pages.RemoveAt(pages.Count - 1);
            var animation = animate ? page.Animation : null;
            if (animation != null)
            {
                await animation.Disappearing(page.Content, page);
            }

            page.SendDisappearing();
            animation?.Disposing(page.Content, page);
            page.Parent = null;
        }
    }
}
