/*
 * Reads and updates the user profile; UpdateProfile returns a bool result.
 */
using MelriZo.Models.Dtos;
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface IUserProfileDataService
    {
        Task<bool> UpdateProfile(UserProfile profile);

        Task<UserProfile> GetProfile();
    }
}
