// Stands in for Syncfusion's SfListView long-press arguments, which are not served: the item of the held row.
using System;

namespace Syncfusion.ListView.XForms
{
    public class ItemHoldingEventArgs : EventArgs
    {
        public object ItemData { get; set; }
    }
}
