using Xamarin.Forms;

namespace BelbeLor.Core.UI.Controls
{
    /// <summary>
    /// Holds the image a viewer page shows.
    /// </summary>
    public class ImageContainerView : ContentView
    {
    }
}
