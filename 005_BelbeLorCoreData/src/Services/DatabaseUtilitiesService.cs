/*
 * Owns the app's SQLite file in the app data directory and the async connection to it. DbContext
 * stays null until InitializeDatabase runs, which opens the connection and creates the attachment
 * and user profile tables. Logout closes the connection, deletes the file and initializes a fresh,
 * empty database.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using SQLite;
using Xamarin.Essentials;
using BelbeLor.Core.Data.Entities;
using BelbeLor.Core.Data.Interfaces;
using BelbeLor.Core.Interfaces;

namespace BelbeLor.Core.Data.Services
{
    public class DatabaseUtilitiesService : ILogoutHandler, IDatabaseUtilitiesService
    {
        /// <summary>
        /// The loop starts retryCount at 0 and tests retryCount &lt;= MaxRetries, so the delete is
        /// tried up to six times.
        /// </summary>
        private const int MaxRetries = 5;
        private const string DbName = "belbelor2020.db";

        public DatabaseUtilitiesService()
        {
            DatabasePath = Path.Combine(FileSystem.AppDataDirectory, DbName);
        }

        public string DatabasePath { get; }
        public SQLiteAsyncConnection DbContext { get; private set; }

        public async Task InitializeDatabase()
        {
            DbContext = new SQLiteAsyncConnection(DatabasePath);
            await DbContext.CreateTableAsync<AttachmentEntity>();
            await DbContext.CreateTableAsync<UserProfileEntity>();
        }

        public async Task Logout()
        {
            if (DbContext != null)
            {
                await DbContext.CloseAsync();
                DbContext = null;
            }

            DeleteDatabase();
            await InitializeDatabase();
        }

        /// <summary>
        /// File.Delete raises no error when the file is absent, so the loop stops after one pass in
        /// that case. Each failure is reported to App Center Crashes and retried at once, with no
        /// delay. The method returns normally even if every attempt fails.
        /// </summary>
        public void DeleteDatabase()
        {
            int retryCount = 0;
            bool deleted = false;
            while (!deleted && retryCount <= MaxRetries)
            {
                retryCount++;
                try
                {
                    File.Delete(DatabasePath);
                    deleted = true;
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
        }

        /// <summary>
        /// True when any attachment row is unsynced or flagged for upload. Only attachments are
        /// counted.
        /// </summary>
        public async Task<bool> CloudUploadsPending()
        {
            var count = await DbContext.Table<AttachmentEntity>().Where(e =>
                !e.IsSyncedToCloud || e.NeedsUploadingToCloud).CountAsync();

            return count > 0;
        }
    }
}
