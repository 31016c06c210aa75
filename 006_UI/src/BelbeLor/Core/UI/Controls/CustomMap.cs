/*
 * Extends the Xamarin.Forms map with two bindable properties, a collection of CustomPin items and
 * one selected CustomPin, both stored through the BindableProperty system so they can be
 * data-bound.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BelbeLor.Core.UI.Controls
{
    public class CustomMap : Map
    {
        /// <summary>
        /// Defaults to null, so readers must null-check before enumerating; TwoWay lets a value set
        /// on the control flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty CustomPinsProperty =
            BindableProperty.Create(nameof(CustomPins), typeof(IEnumerable<CustomPin>), typeof(CustomMap), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedPinProperty =
            BindableProperty.Create(nameof(SelectedPin), typeof(CustomPin), typeof(CustomMap), null, BindingMode.OneWay);

        public IEnumerable<CustomPin> CustomPins
        {
            get => (IEnumerable<CustomPin>)GetValue(CustomPinsProperty);
            set => SetValue(CustomPinsProperty, value);
        }

        public CustomPin SelectedPin
        {
            get => (CustomPin)GetValue(SelectedPinProperty);
            set => SetValue(SelectedPinProperty, value);
        }

        public CustomMap()
        {

        }
    }
}
