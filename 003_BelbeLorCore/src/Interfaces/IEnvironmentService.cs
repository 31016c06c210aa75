/*
 * Exposes an environment configuration and an async Initialize; RestApiService reads Config.ApiUrl
 * when constructed.
 */
using System.Threading.Tasks;
namespace BelbeLor.Core.Interfaces
{
    public interface IEnvironmentService
    {
        EnvironmentConfig Config { get; }
        Task Initialize();
    }
}
