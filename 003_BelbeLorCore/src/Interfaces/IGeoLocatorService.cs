/*
 * Reports the device's current position as a Xamarin.Essentials Location.
 */
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace BelbeLor.Core.Interfaces
{
    public interface IGeoLocatorService
    {
        Task<Location> GetCurrentPosition();
    }
}
