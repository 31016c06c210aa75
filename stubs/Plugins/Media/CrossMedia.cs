// Stands in for Plugin.Media, which is not served: a phone without a camera whose gallery yields the files a test hands in.
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation : IMedia
    {
        /// <summary>
        /// Paths of the files the user picks from the gallery, in the order of the picks; an empty
        /// queue is a picker the user cancels.
        /// </summary>
        public ConcurrentQueue<string> PickedFiles { get; } = new ConcurrentQueue<string>();

        public bool IsCameraAvailable => false;

        public bool IsTakePhotoSupported => IsCameraAvailable;

        public bool IsTakeVideoSupported => IsCameraAvailable;

        public Task Initialize()
        {
            // There is no camera to look for.
            return Task.CompletedTask;
        }

        public Task<MediaFile> PickPhotoAsync()
        {
            return Task.FromResult(Pick());
        }

        public Task<MediaFile> PickVideoAsync()
        {
            return Task.FromResult(Pick());
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            // Without a camera nothing is taken.
            return Task.FromResult<MediaFile>(null);
        }

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options)
        {
            return Task.FromResult<MediaFile>(null);
        }

        private MediaFile Pick()
        {
            return PickedFiles.TryDequeue(out var path) ? new MediaFile(path) : null;
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsTakeVideoSupported { get; }

        Task Initialize();

        Task<MediaFile> PickPhotoAsync();

        Task<MediaFile> PickVideoAsync();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
    }
}
