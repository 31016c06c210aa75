/*
 * Converts a XAML string into a video source, treating absolute non-file URIs as remote and all
 * other text as a resource path.
 */
using System;
using Xamarin.Forms;

namespace MelriZo.UX.VideoPlayer
{
    public class VideoSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (Uri.TryCreate(value, UriKind.Absolute, out Uri uri) && uri.Scheme != "file")
                    return VideoSource.FromUri(value);
                return VideoSource.FromResource(value);
            }
            // Null, empty or whitespace input throws.
            throw new InvalidOperationException("Cannot convert null or whitespace to ImageSource");
        }
    }
}
