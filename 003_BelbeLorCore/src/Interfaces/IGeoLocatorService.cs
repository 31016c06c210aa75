using System.Threading.Tasks;

namespace BelbeLor.Core.Interfaces
{
    public interface IGeoLocatorService
    {
        /// <summary>
        /// Nullable, so callers must handle a null result before reading coordinates.
        /// </summary>
        Task<(double latitude, double longitude)?> GetLocationAsync();
    }
}
