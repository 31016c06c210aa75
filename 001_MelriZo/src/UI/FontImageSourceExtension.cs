/*
 * XAML markup extension that turns an icon name and a color into a font image source through a
 * shared setup helper; both ProvideValue versions return the same result.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelriZo.UI
{
    public class FontImageSourceExtension : IMarkupExtension<FontImageSource>
    {
        FontImageSource IMarkupExtension<FontImageSource>.ProvideValue(IServiceProvider serviceProvider)
        {
            return IconFontSetup.GetFontImageSource(this.Icon, this.Color);
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return IconFontSetup.GetFontImageSource(this.Icon, this.Color);
        }

        /// <summary>
        /// Used when the markup sets no icon.
        /// </summary>
        public string Icon { get; set; } = "fas-asterisk";
        public Color Color { get; set; } = Color.Black;
    }
}
