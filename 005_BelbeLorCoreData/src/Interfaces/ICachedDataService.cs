/*
 * Contract for services that hold cached data, with one asynchronous operation to clear it.
 */
using System.Threading.Tasks;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface ICachedDataService
    {
        Task ClearCache();
    }
}
