// Stands in for Syncfusion's SfRichTextEditor text change arguments, which are not served.
using System;

namespace Syncfusion.XForms.RichTextEditor
{
    public class TextChangedEventArgs : EventArgs
    {
    }
}
