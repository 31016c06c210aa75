/*
 * Runs one sync pass; the caller chooses push and pull directions, an optional delay, and
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface ICloudSyncDataService
    {
        Task RunSync(bool pushToCloud, bool pullFromCloud, bool delay, CancellationToken token);
    }
}
