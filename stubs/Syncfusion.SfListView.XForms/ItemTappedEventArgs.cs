// Stands in for Syncfusion's SfListView tap arguments, which are not served: the item of the tapped row.
using System;

namespace Syncfusion.ListView.XForms
{
    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; set; }
    }
}
