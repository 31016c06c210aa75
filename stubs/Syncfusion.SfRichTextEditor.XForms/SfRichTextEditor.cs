// Stands in for Syncfusion's SfRichTextEditor, which is not served: it keeps its HTML text and raises TextChanged whenever the text changes, except for the first fill of the empty editor.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.RichTextEditor
{
    public class SfRichTextEditor : View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfRichTextEditor), null,
                propertyChanged: (b, o, n) => ((SfRichTextEditor)b).OnTextChanged());

        public static readonly BindableProperty ShowToolbarProperty =
            BindableProperty.Create(nameof(ShowToolbar), typeof(bool), typeof(SfRichTextEditor), true);

        private bool filled;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<FormatChangedEventArgs> FormatChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string HtmlText => Text;

        public bool ShowToolbar
        {
            get => (bool)GetValue(ShowToolbarProperty);
            set => SetValue(ShowToolbarProperty, value);
        }

        private void OnTextChanged()
        {
            if (filled)
            {
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }

            filled = true;
        }
    }
}
