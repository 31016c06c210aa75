// Stands in for Syncfusion's SfListView, which is not served: a row per item from ItemTemplate, kept in step with ItemsSource, a footer, ItemTapped on a row tap, ItemHolding on a row held.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
                propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(((SfListView)b).rows, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
                propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(((SfListView)b).rows, (DataTemplate)n));

        public static readonly BindableProperty ItemSizeProperty =
            BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), -1d,
                propertyChanged: (b, o, n) => ((SfListView)b).Arrange());

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(Orientation), typeof(SfListView), Orientation.Vertical,
                propertyChanged: (b, o, n) => ((SfListView)b).Arrange());

        public static readonly BindableProperty FooterTemplateProperty =
            BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).CreateFooter());

        public static readonly BindableProperty FooterSizeProperty =
            BindableProperty.Create(nameof(FooterSize), typeof(double), typeof(SfListView), -1d,
                propertyChanged: (b, o, n) => ((SfListView)b).Arrange());

        public static readonly BindableProperty IsStickyFooterProperty =
            BindableProperty.Create(nameof(IsStickyFooter), typeof(bool), typeof(SfListView), false,
                propertyChanged: (b, o, n) => ((SfListView)b).Arrange());

        /// <summary>
        /// Every item gets its row at once through BindableLayout, with no row reuse, whereas
        /// Syncfusion's SfListView virtualizes its rows and creates them only for the items in
        /// view.
        /// </summary>
        private readonly StackLayout rows = new StackLayout { Spacing = 0 };
        private readonly StackLayout scrolled = new StackLayout { Spacing = 0 };
        private readonly ScrollView scroll = new ScrollView();
        private readonly StackLayout body = new StackLayout { Spacing = 0 };
        private LayoutBase layoutManager;
        private View footer;

        public SfListView()
        {
            rows.ChildAdded += (sender, e) => AddRow((View)e.Element);
            scrolled.Children.Add(rows);
            scroll.Content = scrolled;
            body.Children.Add(scroll);
            Content = body;
            LayoutManager = new LinearLayout();
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>
        /// This stub attaches no long-press gesture, so ItemHolding comes only from HoldRow, and
        /// only when a row is bound to the item; Syncfusion's SfListView raises it when a row is
        /// long-pressed.
        /// </summary>
        public event EventHandler<ItemHoldingEventArgs> ItemHolding;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public DataTemplate FooterTemplate
        {
            get => (DataTemplate)GetValue(FooterTemplateProperty);
            set => SetValue(FooterTemplateProperty, value);
        }

        public double FooterSize
        {
            get => (double)GetValue(FooterSizeProperty);
            set => SetValue(FooterSizeProperty, value);
        }

        public bool IsStickyFooter
        {
            get => (bool)GetValue(IsStickyFooterProperty);
            set => SetValue(IsStickyFooterProperty, value);
        }

        public LayoutBase LayoutManager
        {
            get => layoutManager;
            set
            {
                layoutManager = value;
                if (value != null)
                {
                    value.ListView = this;
                }
            }
        }

        /// <summary>
        /// A finger held on the row of the item raises ItemHolding.
        /// </summary>
        public void HoldRow(object item)
        {
            if (rows.Children.Any(row => Equals(row.BindingContext, item)))
            {
                ItemHolding?.Invoke(this, new ItemHoldingEventArgs { ItemData = item });
            }
        }

        internal void ScrollToRow(int index, bool animated)
        {
            if (index >= 0 && index < rows.Children.Count)
            {
                scroll.ScrollToAsync(rows.Children[index], ScrollToPosition.Start, animated);
            }
        }

        private void AddRow(View row)
        {
            Size(row, ItemSize);
            row.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = row.BindingContext }))
            });
        }

        private void CreateFooter()
        {
            (footer?.Parent as StackLayout)?.Children.Remove(footer);
            footer = FooterTemplate?.CreateContent() as View;
            Arrange();
        }

        private void Arrange()
        {
            var horizontal = Orientation == Orientation.Horizontal;
            var stackOrientation = horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;
            rows.Orientation = scrolled.Orientation = body.Orientation = stackOrientation;
            scroll.Orientation = horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
            foreach (var row in rows.Children)
            {
                Size(row, ItemSize);
            }

            if (footer != null)
            {
                Size(footer, FooterSize);
                var footerParent = IsStickyFooter ? body : scrolled;
                if (footer.Parent != footerParent)
                {
                    (footer.Parent as StackLayout)?.Children.Remove(footer);
                    footerParent.Children.Add(footer);
                }
            }
        }

        private void Size(View view, double size)
        {
            if (Orientation == Orientation.Horizontal)
            {
                view.WidthRequest = size;
            }
            else
            {
                view.HeightRequest = size;
            }
        }
    }
}
