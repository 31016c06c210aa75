/*
 * Base type for video sources, with factory methods that build a URI, file or resource source; the
 * attribute lets XAML strings convert through VideoSourceConverter.
 */
using System;
using Xamarin.Forms;

namespace MelriZo.UX.VideoPlayer
{
    [TypeConverter(typeof(VideoSourceConverter))]
    public abstract class VideoSource : Element
    {
        public static VideoSource FromUri(string uri)
        {
            return new UriVideoSource { Uri = uri };
        }

        public static VideoSource FromFile(string file)
        {
            return new FileVideoSource { File = file };
        }

        public static VideoSource FromResource(string path)
        {
            return new ResourceVideoSource { Path = path };
        }
    }
}
