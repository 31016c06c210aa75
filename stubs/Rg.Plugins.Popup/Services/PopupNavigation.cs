// Stands in for Rg.Plugins.Popup's PopupNavigation, which is not served: the one popup stack of the app.
using Rg.Plugins.Popup.Contracts;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationStack();
    }
}
