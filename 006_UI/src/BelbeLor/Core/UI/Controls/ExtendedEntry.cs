/*
 * Entry subclass that adds three bindable values, a validity flag and two line colours, which the
 * control only stores and raises change notifications for; nothing here reads them to draw
 * anything.
 */
using Xamarin.Forms;

namespace BelbeLor.Core.UI.Controls
{
    /// <summary>
    /// An entry that carries whether its text is valid and the colours of the line drawn under it
    /// while focused or invalid.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        /// <summary>
        /// Defaults to true, so an entry starts valid; being TwoWay, a value set on the control is
        /// also written back to a bound source.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ExtendedEntry), true, BindingMode.TwoWay);

        /// <summary>
        /// Color.Default means no colour was chosen for this line.
        /// </summary>
        public static readonly BindableProperty FocusLineColorProperty =
            BindableProperty.Create(nameof(FocusLineColor), typeof(Color), typeof(ExtendedEntry), Color.Default);

        public static readonly BindableProperty InvalidLineColorProperty =
            BindableProperty.Create(nameof(InvalidLineColor), typeof(Color), typeof(ExtendedEntry), Color.Default);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public Color FocusLineColor
        {
            get => (Color)GetValue(FocusLineColorProperty);
            set => SetValue(FocusLineColorProperty, value);
        }

        public Color InvalidLineColor
        {
            get => (Color)GetValue(InvalidLineColorProperty);
            set => SetValue(InvalidLineColorProperty, value);
        }
    }
}
