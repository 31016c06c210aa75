// Stands in for Syncfusion's SfPdfViewer toolbar settings, which are not served: keeps which toolbar items are shown.
using System.Collections.Generic;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class ToolbarSettings
    {
        private readonly Dictionary<string, bool> itemVisibility = new Dictionary<string, bool>();

        public void SetToolbarItemVisibility(string itemName, bool isVisible)
        {
            itemVisibility[itemName] = isVisible;
        }
    }
}
