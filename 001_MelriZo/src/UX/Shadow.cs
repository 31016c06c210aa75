/*
 * Provides an attached Elevation property that adds a ShadowRoutingEffect to a visual element when
 * the elevation rises above zero, and removes it when the elevation drops to zero or below. The
 * effect is routed by the Shadow class's full name, so a platform effect registered under that
 * name does the drawing. Init exists only to force the static fields to initialize.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace MelriZo.UX
{
    public static class Shadow
    {
        public static readonly BindableProperty ElevationProperty =
         BindableProperty.CreateAttached("Elevation", typeof(double), typeof(Touch), 0.0d, BindingMode.TwoWay, propertyChanged: PropertyChanged);

        public static void Init()
        {
            // No need to implement. Used to invoke a static constructor only.
        }

        public static void SetElevation(BindableObject view, double value) => view.SetValue(ElevationProperty, value);

        public static double GetElevation(BindableObject view) => (double)view.GetValue(ElevationProperty);

        private static void PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is VisualElement view)
            {
                var effect = view.Effects.FirstOrDefault(e => e is ShadowRoutingEffect);
                if (GetElevation(bindable) > 0)
                {
                    if (effect == null)
                    {
                        view.Effects.Add(new ShadowRoutingEffect());
                    }
                }
                else
                {
                    // Removal is skipped while the element has no BindingContext, so setting the
                    // elevation to zero before binding leaves an existing effect in place.
                    if (effect != null && view.BindingContext != null)
                    {
                        view.Effects.Remove(effect);
                    }
                }
            }
        }
        public class ShadowRoutingEffect : RoutingEffect
        {
            public ShadowRoutingEffect() : base(typeof(Shadow).FullName)
            { }
        }
    }
}
