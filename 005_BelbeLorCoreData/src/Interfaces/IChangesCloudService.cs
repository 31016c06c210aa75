/*
 * Fetches changed items from the cloud, typed only by their common ModelBase.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface IChangesCloudService
    {
        Task<IList<ModelBase>> GetChanges();
    }
}
