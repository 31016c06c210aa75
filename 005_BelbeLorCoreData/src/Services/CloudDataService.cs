/*
 * Provides generic REST CRUD for one model type through RestApiService, with an optional in-memory
 * cache keyed by item Id. The cache fields and lock are static, so every instance for the same T
 * shares them. An unfiltered GetList fills the cache, and Get reads from it. Create, Update and
 * Delete keep it in step with what the service returns, and ClearCache empties it so the next
 * unfiltered list is fetched again. Every cache access happens under one async lock per model
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Newtonsoft.Json;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace BelbeLor.Core.Data.Services {
    public class CloudDataService<T>: ICloudDataService<T>, ICachedDataService where T : ModelBase
    {
        /// <summary>
        /// One dictionary per closed generic type, for example one for Agent and another for
        /// Attachment.
        /// </summary>
        static Dictionary<string, T> cachedItems = new Dictionary<string, T>();
        protected readonly RestApiService RestApiService;
        /// <summary>
        /// cacheEnabled is overwritten by each constructor, so the most recently built instance for
        /// T decides it for all of them.
        /// </summary>
        static bool cacheEnabled, cacheLoaded;
        /// <summary>
        /// GetList holds this lock across its network call, so concurrent list requests for the
        /// same T run one after another.
        /// </summary>
        static AsyncLock mutex { get; } = new AsyncLock();
        
        public CloudDataService(string modelRoute, IEnvironmentService environmentService, IAuthenticationService authenticationService,
            ICoreAppSettings appSettings, bool cacheEnabled = false) {
            this.RestApiService = new RestApiService(modelRoute, environmentService, authenticationService, appSettings);
            CloudDataService<T>.cacheEnabled = cacheEnabled;
        }

        public async Task<IList<T>> GetList(IDictionary<string, string> filters)
        {
            IList<T> items;            
            
            using (await mutex.LockAsync()) {
                // If caching is off, cacheLoaded stays false and every call goes to the service.
                // A filtered list is always asked of the service and never cached.
                if (!cacheLoaded || filters != null) {
                    items = null;
                    var responseJson = await RestApiService.Get(filters);
                    if (responseJson != null) {
                        items = JsonConvert.DeserializeObject<IList<T>>(responseJson);
                    }

                    if (cacheEnabled && items != null && filters == null) {
                        // The cache is rebuilt from the full response; Add throws if two items
                        // share an Id or an Id is null.
                        cachedItems = new Dictionary<string, T>();
                        foreach (var item in items) {
                            cachedItems.Add(item.Id, item);
                        }

                        cacheLoaded = true;
                    }
                }
                else {
                    // Returns a new list copy, so callers cannot change the cache through it; the
                    // order follows the dictionary, not the service.
                    items = cachedItems.Values.ToList();
                }
            }
            
            return items;
        }

        public async Task<T> Get(string id)
        {
            // When caching is on, a cached item is returned; an id that is not cached, including
            // before the list is loaded, is fetched from the service.
            if (cacheEnabled) {
                using (await mutex.LockAsync()) {
                    if (cachedItems.TryGetValue(id, out var cachedItem)) {
                        return cachedItem;
                    }
                }
            }
            
            // An item fetched here is not added to the cache.
            var responseJson = await RestApiService.Get(id, null);
            return responseJson == null ? null : JsonConvert.DeserializeObject<T>(responseJson);
        }        
        
       /// <summary>
       /// Always goes to the service, sending the owner key as a filter, and never uses the cache.
       /// </summary>
       public async Task<T> Get(string id, string ownerKey)
        {
            var filters = new Dictionary<string, string>
            {
                {"ownerKey", ownerKey}
            };
            var responseJson = await RestApiService.Get(id, filters);
            if (responseJson == null)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<T>(responseJson);
        }

        public async Task<DeleteResponse> Delete(T item)
        {
            var result = new DeleteResponse { Count = 0 };
            // A null Id is sent as an empty id segment.
            var responseJson = await RestApiService.Delete(item.Id ?? "");
            if (responseJson != null)
            {
                result = JsonConvert.DeserializeObject<DeleteResponse>(responseJson);
                // The cached copy is dropped only when the service reports exactly one deleted
                // item.
                if (result.Count == 1 && cacheEnabled) {
                    using (await mutex.LockAsync()) {
                        cachedItems.Remove(item.Id);
                    }
                }
            }
            return result;
        }
        
        public async Task<T> Create(T item)
        {
            T result = null;
            
            var requestJsonBody = JsonConvert.SerializeObject(item);
            var responseJson = await RestApiService.Post(requestJsonBody, "");
            if (responseJson != null)
            {
                result = JsonConvert.DeserializeObject<T>(responseJson);
            }

            if (cacheEnabled && result != null) {
                using (await mutex.LockAsync()) {
                    // Adds even before the list is cached; a later unfiltered GetList still
                    // fetches and rebuilds the cache because cacheLoaded is false. Add throws if
                    // the returned Id is already cached.
                    cachedItems.Add(result.Id, result);
                }
            }
            
            return result;
        }

        public async Task<T> Update(T item)
        {
            T result = null;
            
            var requestJsonBody = JsonConvert.SerializeObject(item);
            var responseJson = await RestApiService.Put(requestJsonBody, "");
            if (responseJson != null)
            {
                result = JsonConvert.DeserializeObject<T>(responseJson);
            }

            if (cacheEnabled && result != null) {
                using (await mutex.LockAsync()) {
                    // Keyed by the Id sent, not the Id returned; the indexer inserts the result if
                    // that Id was not cached yet.
                    cachedItems[item.Id] = result;
                }
            }

            return result;
        }
        
        public async Task ClearCache() {
            using (await mutex.LockAsync()) {
                cachedItems.Clear();
                // Resetting cacheLoaded makes the next unfiltered GetList go to the service.
                cacheLoaded = false;
            }
        }
    }
}
