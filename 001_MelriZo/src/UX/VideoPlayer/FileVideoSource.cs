using Xamarin.Forms;

namespace MelriZo.UX.VideoPlayer
{
    public class FileVideoSource : VideoSource
    {
        public static readonly BindableProperty FileProperty =
            BindableProperty.Create(nameof(File), typeof(string), typeof(FileVideoSource));

        /// <summary>
        /// The video file on the device, as a path or a file: URI.
        /// </summary>
        public string File
        {
            get => (string)GetValue(FileProperty);
            set => SetValue(FileProperty, value);
        }
    }
}
