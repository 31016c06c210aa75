// Stands in for Syncfusion's SfRichTextEditor format change arguments, which are not served.
using System;

namespace Syncfusion.XForms.RichTextEditor
{
    public class FormatChangedEventArgs : EventArgs
    {
    }
}
