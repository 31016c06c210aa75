/*
 * Local CRUD contract for ModelBase types. Create and Update take a fromCloud flag, false by
 * default, that tells the implementation whether the change arrived from the cloud or from local
 * editing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface ICrudDataService<T>
        where T : ModelBase
    {
        Task<IList<T>> GetList();

        Task<T> Get(string id);

        Task<T> Create(T item, bool fromCloud = false);

        Task<T> Update(T item, bool fromCloud = false);

        Task<DeleteResponse> Delete(T item);
    }
}
