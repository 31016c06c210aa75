/*
 * Generic asynchronous cloud CRUD for ModelBase types. It lists with optional string key/value
 * filters, gets by id with or without an owner key, creates and updates, and deletes returning a
 * DeleteResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface ICloudDataService<T>
        where T : ModelBase
    {
        Task<IList<T>> GetList(IDictionary<string, string> filters = null);

        Task<T> Get(string id);

        Task<T> Get(string id, string ownerKey);

        Task<T> Create(T item);

        Task<T> Update(T item);

        Task<DeleteResponse> Delete(T item);
    }
}
