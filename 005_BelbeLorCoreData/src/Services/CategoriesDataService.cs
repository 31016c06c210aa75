/*
 * Loads content categories from the "categories" service once and serves them from a static list.
 * Lookups by id search that list. ClearCache empties the list, so the next request fetches it
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace BelbeLor.Core.Data.Services
{
    public class CategoriesDataService: ICategoriesDataService, ICachedDataService
    {
        private readonly RestApiService restApiService;
        /// <summary>
        /// Static, so every instance shares one list, even though each resolve creates a new
        /// service.
        /// </summary>
        private static IList<Category> cachedCategories;

        public CategoriesDataService(IEnvironmentService environmentService, 
            IAuthenticationService authenticationService, ICoreAppSettings appSettings)
        {
            this.restApiService = new RestApiService("categories", environmentService, authenticationService, appSettings);
        }

        public async Task<IList<Category>> GetContentsCategories()
        {
            // cache categories
            if (cachedCategories == null) {
                var categoriesJson = await restApiService.Get("categories-contents", null);
                // A null response leaves the cache null, so the next call asks the service again.
                cachedCategories = categoriesJson == null ? null : JsonConvert.DeserializeObject<IList<Category>>(categoriesJson);
            }

            return cachedCategories;
        }

        public async Task<Category> Get(int id)
        {
            var items = await GetContentsCategories();
            // SingleOrDefault throws if two categories share an id and returns null if none match,
            // as does a list that could not be loaded.
            return items?.SingleOrDefault(c => c.Id == id);
        }

        public async Task ClearCache() {
            cachedCategories = null;
            // Completes at once; the method is async only to match the ICachedDataService
            // signature.
            await Task.CompletedTask;
        }
    }
}
