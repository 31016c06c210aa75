/*
 * Exposes the local SQLite database's file path and shared async connection, plus initialize and
 * delete operations and a check for pending cloud uploads.
 */
using System.Threading.Tasks;
using SQLite;

namespace BelbeLor.Core.Data.Interfaces
{
    public interface IDatabaseUtilitiesService
    {
        string DatabasePath { get; }

        Task InitializeDatabase();

        void DeleteDatabase();

        Task<bool> CloudUploadsPending();

        SQLiteAsyncConnection DbContext { get; }
    }
}
