// Stands in for FFImageLoading's image cache, which is not served: it keeps the keys of the
// images that views loaded, and an invalidation drops them.
using System.Collections.Concurrent;
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading
{
    public class ImageService
    {
        private readonly ConcurrentDictionary<string, CacheType> entries = new ConcurrentDictionary<string, CacheType>();

        public static ImageService Instance { get; } = new ImageService();

        internal void Add(string key, CacheType cacheType)
        {
            entries[key] = cacheType;
        }

        public Task InvalidateCacheEntryAsync(string key, CacheType cacheType, bool removeSimilar = false)
        {
            foreach (var entry in entries.Keys)
            {
                if (entry == key || (removeSimilar && entry.StartsWith(key)))
                {
                    entries.TryRemove(entry, out _);
                }
            }

            return Task.CompletedTask;
        }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}
