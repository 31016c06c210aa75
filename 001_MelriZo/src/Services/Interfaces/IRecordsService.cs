/*
 * Loads, creates, deletes and updates the records of a category. CreateRecord alone is synchronous
 * and returns a Record directly.
 */
using MelriZo.Models.Dtos;
using MelriZo.Models.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelriZo.Services.Interfaces
{
    public interface IRecordsService
    {
        Task<IEnumerable<Record>> GetRecordsAsync(ICategory category);

        Record CreateRecord(ICategory category);

        Task DeleteRecord(Record record);

        Task UpdateRecord(Record record);
    }
}
