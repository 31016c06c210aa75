using MelriZo.Models.Enums;
using MelriZo.Models.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    /// <summary>
    /// GetCategory and GetCategories are synchronous, and UpdateCount is async. Counts shown by
    /// categories are current only after UpdateCount is awaited.
    /// </summary>
    public interface ICategoriesService
    {
        /// <summary>
        /// Updates the count.
        /// </summary>
        /// <returns></returns>
        Task UpdateCount();

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        ICategory GetCategory(CategoryId id);

        /// <summary>
        /// Gets the categories.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns></returns>
        IEnumerable<ICategory> GetCategories(ICategory parent = null);
    }
}
