/*
 * Read-only access to content categories: the full list, or one category looked up by integer id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface ICategoriesDataService
    {
        Task<IList<Category>> GetContentsCategories();

        Task<Category> Get(int id);
    }
}
