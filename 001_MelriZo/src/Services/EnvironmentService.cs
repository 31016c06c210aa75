/*
 * Runs this app's startup step for the shared environment service: it loads configuration from a
 * remote API and passes along the app version from the injected version service.
 */
using System.Threading.Tasks;
using BelbeLor.Core.Interfaces;
using BelbeLor.Core.Services;

namespace MelriZo.Services
{
    public class EnvironmentService : EnvironmentServiceCore
    {
        private readonly IAppVersionService appVersionService;

        public EnvironmentService(ICoreAppSettings appSettings, IAppVersionService appVersionService)
            : base(appSettings)
        {
            this.appVersionService = appVersionService;
        }

        public override async Task Initialize()
        {
            // The environment variable, when set, replaces the built-in default endpoint.
            await LoadConfigFromApi(System.Environment.GetEnvironmentVariable("MELRIZO_CONFIG_URL") ?? "https://api.appbackend.example/api", appVersionService.Version);
        }
    }
}
