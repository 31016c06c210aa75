/*
 * Extends the model-level CRUD contract with direct access to the backing EntityBase rows. Rows
 * can be queried with a LINQ expression predicate or fetched by id. A row can be updated with an
 * option to suppress a message, or deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface ICrudDataService<T, TE> : ICrudDataService<T>
        where T : ModelBase
        where TE : EntityBase
    {
        Task<IList<TE>> GetDbEntities(Expression<Func<TE, bool>> predicate);
        Task<TE> GetDbItem(string id);

        Task UpdateDbItem(TE dbItem, bool suppressMessage = false);

        Task DeleteDbItem(TE dbItem);
    }
}
