// Stands in for Syncfusion's SfListView loaded arguments, which are not served.
using System;

namespace Syncfusion.ListView.XForms
{
    public class ListViewLoadedEventArgs : EventArgs
    {
    }
}
