/*
 * A tappable image that works as a check box. A tap flips Checked, and any change to Checked,
 * CheckedImage or UnCheckedImage calls UpdateImage, which puts the matching source into the one
 * inner Image. Checked binds two-way by default, so a tap also writes the new value back to a
 * bound source. When Animate is true, which is its default, the image then shrinks to 0.8 and
 * grows back over two 50 ms steps.
 */
using Xamarin.Forms;

namespace BelbeLor.Core.UI.Controls
{
    /// <summary>
    /// An image that toggles Checked when tapped and shows CheckedImage or UnCheckedImage.
    /// </summary>
    public class ToggleButton : ContentView
    {
        /// <summary>
        /// Defaults to false. Bindable properties raise propertyChanged only when the value really
        /// changes, so setting the same value again does not refresh the image.
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(ToggleButton), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((ToggleButton)bindable).UpdateImage());

        public static readonly BindableProperty AnimateProperty =
            BindableProperty.Create(nameof(Animate), typeof(bool), typeof(ToggleButton), true);

        public static readonly BindableProperty CheckedImageProperty =
            BindableProperty.Create(nameof(CheckedImage), typeof(ImageSource), typeof(ToggleButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ToggleButton)bindable).UpdateImage());

        public static readonly BindableProperty UnCheckedImageProperty =
            BindableProperty.Create(nameof(UnCheckedImage), typeof(ImageSource), typeof(ToggleButton), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ToggleButton)bindable).UpdateImage());

        private readonly Image image;

        public ToggleButton()
        {
            this.image = new Image();
            var tap = new TapGestureRecognizer();
            tap.Tapped += this.OnTapped;
            // The recognizer is on the ContentView, not the Image, so a tap anywhere in the view's
            // bounds toggles it, padding included.
            this.GestureRecognizers.Add(tap);
            this.Content = this.image;
        }

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        /// <summary>
        /// Whether the image pulses when tapped.
        /// </summary>
        public bool Animate
        {
            get => (bool)GetValue(AnimateProperty);
            set => SetValue(AnimateProperty, value);
        }

        public ImageSource CheckedImage
        {
            get => (ImageSource)GetValue(CheckedImageProperty);
            set => SetValue(CheckedImageProperty, value);
        }

        public ImageSource UnCheckedImage
        {
            get => (ImageSource)GetValue(UnCheckedImageProperty);
            set => SetValue(UnCheckedImageProperty, value);
        }

        private async void OnTapped(object sender, System.EventArgs e)
        {
            // The value flips before any animation starts, so the bound property and the shown
            // image change at once. The pulse only follows the flip.
            this.Checked = !this.Checked;

            if (this.Animate)
            {
                await this.image.ScaleTo(0.8, 50);
                await this.image.ScaleTo(1, 50);
            }
        }

        private void UpdateImage()
        {
            // If the matching image is not set, Source becomes null and nothing is shown. This
            // happens before UnCheckedImage is assigned, for example.
            this.image.Source = this.Checked ? this.CheckedImage : this.UnCheckedImage;
        }
    }
}
