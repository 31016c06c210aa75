/*
 * Provides attached Orientation and Multiplyer properties that keep a view's size in a fixed
 * ratio. Setting either property recomputes the size request at once and hooks SizeChanged, so
 * later layout passes recompute it too. For example, Horizontal with Width 120 and Multiplyer 0.5
 * gives HeightRequest 60.
 */
namespace MelriZo.UX
{
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// Square
    /// Makes object square and grows to width or height specified in XAML
    /// </summary>
    public static class UxSquare
    {
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.CreateAttached(
                "Orientation",
                typeof(StackOrientation),
                typeof(View),
                StackOrientation.Vertical,
                BindingMode.TwoWay,
                propertyChanged: PropertyChanged);

        public static readonly BindableProperty MultiplyerProperty =
            BindableProperty.CreateAttached(
                "Multiplyer",
                typeof(double),
                typeof(View),
                1.0d,
                BindingMode.TwoWay,
                propertyChanged: PropertyChanged);

        public static void Init()
        {
            // No need to implement. Used to invoke a static constructor only.
        }

        public static void SetOrientation(BindableObject view, StackOrientation value) => view.SetValue(OrientationProperty, value);

        public static StackOrientation GetOrientation(BindableObject view) => (StackOrientation)view.GetValue(OrientationProperty);

        public static void SetMultiplyer(BindableObject view, double value) => view.SetValue(MultiplyerProperty, value);

        public static double GetMultiplyer(BindableObject view) => (double)view.GetValue(MultiplyerProperty);

        private static void RefreshOrientation(View view, StackOrientation orientation, double multiplyer)
        {
            // Horizontal sizes the height from the width, otherwise the width follows the height
            if (orientation == StackOrientation.Horizontal)
            {
                // An unmeasured view reports a size of -1, and any size of zero or less leaves the
                // request as it was until a real size arrives through SizeChanged.
                if (view.Width > 0)
                {
                    view.HeightRequest = view.Width * multiplyer;
                }
            }
            else
            {
                if (view.Height > 0)
                {
                    view.WidthRequest = view.Height * multiplyer;
                }
            }
        }

        private static void PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is View view)
            {
                RefreshOrientation(view, GetOrientation(view), GetMultiplyer(view));
                // Removing the handler before adding it keeps exactly one subscription even when
                // both properties are set, since removing a handler that is not attached does
                // nothing.
                view.SizeChanged -= OnViewSizeChanged;
                view.SizeChanged += OnViewSizeChanged;
            }
        }

        /// <summary>
        /// The attached values are read afresh on every size change, so a later change to
        /// Orientation or Multiplyer applies from the next layout pass on.
        /// </summary>
        private static void OnViewSizeChanged(object sender, EventArgs e)
        {
            if (sender is View view)
            {
                RefreshOrientation(view, GetOrientation(view), GetMultiplyer(view));
            }
        }
    }
}
