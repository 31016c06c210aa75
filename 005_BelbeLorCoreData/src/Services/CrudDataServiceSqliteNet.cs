/*
 * Keeps models of type T in a local SQLite table with one TE row per model, each row holding the
 * model serialized as JSON. The cloud service is used only to fill the table when it has no rows.
 * Local Create, Update and Delete change the row, mark it as not synced to the cloud and send the
 * row id as a "local-data-saved" message. Writes that pass fromCloud mark the row as synced
 * instead and send no message. Delete is soft: the row stays in the table, marked as deleted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Data.Models;

namespace BelbeLor.Core.Data.Services
{
    /// <summary>
    /// Local-first store for models of type T, each kept as one JSON row of entity type TE; the
    /// cloud service is only read when the local table has no rows.
    /// </summary>
    public class CrudDataServiceSqliteNet<T, TE> : ICrudDataService<T, TE> 
        where T : ModelBase, new()
        where TE : EntityBase, new()
    {
        /// <summary>
        /// Read only by GetList, and only when the local table is empty.
        /// </summary>
        private readonly ICloudDataService<T> cloudDataService;
        /// <summary>
        /// Taken once from IDatabaseUtilitiesService at construction. If that service later opens a
        /// new DbContext, this instance still holds the connection it was given.
        /// </summary>
        private readonly SQLite.SQLiteAsyncConnection dbContext;

        public CrudDataServiceSqliteNet(ICloudDataService<T> cloudDataService, IDatabaseUtilitiesService databaseUtilitiesService)
        {
            this.cloudDataService = cloudDataService;
            this.dbContext = databaseUtilitiesService.DbContext;
        }

        public async Task<IList<T>> GetList()
        {
            // Soft-deleted rows are filtered out in the query, so they never reach the caller even
            // though they stay in the table.
            var databaseEntities = await dbContext.Table<TE>()
                .Where(i => !i.IsDeleted)
                .ToListAsync();

            IList<T> items;
            // The cloud is only asked when the table has no row at all, so rows deleted here but
            // not yet synced are neither inserted again nor brought back.
            if (databaseEntities.Count > 0 || await dbContext.Table<TE>().CountAsync() > 0)
            {
                items = new List<T>();
                foreach (var entity in databaseEntities)
                {
                    items.Add(JsonConvert.DeserializeObject<T>(entity.Json));
                }
            }
            else
            {
                // The cloud list is returned as the cloud gave it, which may be null. Each item is
                // stored as a row already marked as synced, and no local-data-saved message is
                // sent for it.
                items = await cloudDataService.GetList();

                if (items != null)
                {
                    foreach (var item in items)
                    {
                        var entity = new TE()
                        {
                            Id = item.Id,
                            IsSyncedToCloud = true,
                            Json = JsonConvert.SerializeObject(item)
                        };
                        await dbContext.InsertAsync(entity);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Looks the row up by id without checking IsDeleted, so a soft-deleted model is still
        /// returned, with IsDeleted true in its JSON. Returns null when no row has that id.
        /// </summary>
        public async Task<T> Get(string id)
        {
            var databaseEntity = await GetDbItem(id);
            return databaseEntity == null ? null : JsonConvert.DeserializeObject<T>(databaseEntity.Json);
        }

        /// <summary>
        /// Returns the item that was passed in. Unlike Update and Delete, Create does not set the
        /// model's Timestamp.
        /// </summary>
        public async Task<T> Create(T item, bool fromCloud = false)
        {
            var databaseEntity = CreateNewDbItem(fromCloud, item);
            await dbContext.InsertAsync(databaseEntity);

            // if fromCloud then this item already exists in cloud and we are just saving to local
            if (!fromCloud)
            {
                MessagingCenter.Send(databaseEntity.Id, "local-data-saved");
            }

            return item;
        }

        /// <summary>
        /// Override point for entity types that need extra columns. The base version marks a local
        /// item as new and unsynced, and a cloud item as synced and not new.
        /// </summary>
        protected virtual TE CreateNewDbItem(bool fromCloud, T item)
        {
            return new TE()
            {
                Id = item.Id,
                IsSyncedToCloud = fromCloud,
                IsNew = !fromCloud,
                Json = JsonConvert.SerializeObject(item)
            };
        }

        /// <summary>
        /// Returns null and writes nothing when no row has the item's id, so it never creates rows.
        /// A local update sets the Timestamp on the caller's object itself.
        /// </summary>
        public async Task<T> Update(T item, bool fromCloud = false)
        {
            T result = null;
            var databaseEntity = await GetDbItem(item.Id);
            if (databaseEntity != null)
            {
                // The first argument is a T, so this calls the protected virtual overload (model,
                // flag, entity), not the public UpdateDbItem(TE, bool).
                UpdateDbItem(item, fromCloud, databaseEntity);
                // fromCloud is passed as suppressMessage, so only local updates send
                // local-data-saved.
                await UpdateDbItemNoLock(databaseEntity, fromCloud);
                result = item;
            }

            return result;
        }

        /// <summary>
        /// Rewrites the model JSON with IsDeleted set and a fresh Timestamp, and the passed item is
        /// changed in place. Count is 1 when a row was found and 0 otherwise.
        /// </summary>
        public async Task<DeleteResponse> Delete(T item)
        {
            var result = new DeleteResponse() { Count = 0 };
            var databaseEntity = await GetDbItem(item.Id);
            if (databaseEntity != null)
            {
                databaseEntity.IsSyncedToCloud = false;
                databaseEntity.IsDeleted = true;
                item.Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                item.IsDeleted = true;
                databaseEntity.Json = JsonConvert.SerializeObject(item);
                await UpdateDbItemNoLock(databaseEntity);
                result.Count = 1;
                MessagingCenter.Send(databaseEntity.Id, "local-data-saved");
            }

            return result;
        }

        /// <summary>
        /// Raw entity query for callers that need the sync flags. Unlike GetList, it keeps deleted
        /// rows unless the predicate excludes them.
        /// </summary>
        public async Task<IList<TE>> GetDbEntities(System.Linq.Expressions.Expression<Func<TE, bool>> predicate)
        {
            return await dbContext.Table<TE>()
                .Where(predicate)
                .ToListAsync();
        }

        /// <summary>
        /// Returns the first row with this id whatever its deleted or synced state, or null.
        /// </summary>
        public async Task<TE> GetDbItem(string id)
        {
            return await dbContext.Table<TE>()
                .Where(i => i.Id == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Writes the entity exactly as given, without touching its flags or JSON. Pass
        /// suppressMessage true to skip the local-data-saved message.
        /// </summary>
        public async Task UpdateDbItem(TE dbItem, bool suppressMessage = false)
        {
            await UpdateDbItemNoLock(dbItem, suppressMessage);
        }

        /// <summary>
        /// Removes the row for good, unlike Delete, which only marks it.
        /// </summary>
        public async Task DeleteDbItem(TE dbItem)
        {
            await dbContext.DeleteAsync(dbItem);
        }

        /// <summary>
        /// Saves the row and, unless suppressMessage is true, sends its id as local-data-saved.
        /// Update, Delete and the public UpdateDbItem all write through here.
        /// </summary>
        private async Task UpdateDbItemNoLock(TE dbItem, bool suppressMessage = false)
        {
            await dbContext.UpdateAsync(dbItem);

            if (!suppressMessage)
            {
                MessagingCenter.Send(dbItem.Id, "local-data-saved");
            }
        }

        /// <summary>
        /// Override point for building the updated row. The base version stamps local edits with
        /// the current Unix time in seconds, sets IsSyncedToCloud to fromCloud and reserializes the
        /// item.
        /// </summary>
        protected virtual void UpdateDbItem(T item, bool fromCloud, TE dbItem)
        {
            if (!fromCloud)
            {
                item.Timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
            dbItem.IsSyncedToCloud = fromCloud;
            dbItem.Json = JsonConvert.SerializeObject(item);
        }
    }
}
