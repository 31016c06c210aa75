using Xamarin.Forms;

namespace MelriZo.UX
{
    /// <summary>
    /// Editor with a Padding between its border and its text, for a platform renderer to apply.
    /// </summary>
    public class UxEditor : Editor
    {
        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(UxEditor), default(Thickness));

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }
    }
}
