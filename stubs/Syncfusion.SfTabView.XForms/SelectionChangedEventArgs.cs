// Stands in for Syncfusion's SfTabView selection arguments, which are not served: the index of the selected tab.
using System;

namespace Syncfusion.XForms.TabView
{
    public class SelectionChangedEventArgs : EventArgs
    {
        internal SelectionChangedEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
