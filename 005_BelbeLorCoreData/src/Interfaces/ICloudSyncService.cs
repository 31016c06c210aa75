/*
 * Controls background cloud syncing: start, optionally delayed, suspend, and a query for whether
 * it is suspended.
 */
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface ICloudSyncService
    {
        Task Start(bool delay = false);

        Task Suspend();

        bool IsSuspended { get; }

    }
}
