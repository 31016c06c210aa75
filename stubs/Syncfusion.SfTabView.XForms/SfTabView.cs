// Stands in for Syncfusion's SfTabView, which is not served: its tab items are its children, the selected one is shown, and a new selection raises SelectionChanged.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    /// <summary>
    /// This stub draws no tab headers: VisibleHeaderCount and DisplayMode are stored but ignored,
    /// unlike Syncfusion's SfTabView, which shows a header strip for its tabs.
    /// </summary>
    public class SfTabView : Grid
    {
        public static readonly BindableProperty VisibleHeaderCountProperty =
            BindableProperty.Create(nameof(VisibleHeaderCount), typeof(int), typeof(SfTabView), -1);

        public static readonly BindableProperty DisplayModeProperty =
            BindableProperty.Create(nameof(DisplayMode), typeof(TabDisplayMode), typeof(SfTabView), TabDisplayMode.Image);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0,
                propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((int)n));

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public int VisibleHeaderCount
        {
            get => (int)GetValue(VisibleHeaderCountProperty);
            set => SetValue(VisibleHeaderCountProperty, value);
        }

        public TabDisplayMode DisplayMode
        {
            get => (TabDisplayMode)GetValue(DisplayModeProperty);
            set => SetValue(DisplayModeProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            view.IsVisible = Children.IndexOf(view) == SelectedIndex;
        }

        private void OnSelectedIndexChanged(int index)
        {
            for (var i = 0; i < Children.Count; i++)
            {
                Children[i].IsVisible = i == index;
            }

            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(index));
        }
    }
}
