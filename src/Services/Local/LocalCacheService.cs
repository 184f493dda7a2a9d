/*
 * Stores JSON snapshots of any object in a local SQLite file under the app data directory, one row
 * per string key. Every read or write first awaits InitAsync, which opens the connection and
 * creates the CacheRecord table once. Values are serialized with Newtonsoft.Json on save and
 * deserialized to the requested type on read.
 */
using System;

using System.IO;
using System.Linq;

using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using SQLite;

namespace PELRAFEN.Services.Local
{
    /// <summary>
    /// One cached value. Clave is the primary key, so saving again under the same key overwrites
    /// the existing row.
    /// </summary>
    public class CacheRecord
    {
        [PrimaryKey]
        public string Clave { get; set; } = string.Empty;
        public string PayloadJson { get; set; } = string.Empty;
        public DateTime FechaActualizacion { get; set; }
    }

    public class LocalCacheService : ILocalCacheService
    {
        private SQLiteAsyncConnection? _database;
        private readonly string _dbPath;
        private readonly SemaphoreSlim _initLock = new(1, 1);

        public LocalCacheService()
        {
            _dbPath = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "pelrafen_document_cache.db3");
        }

        /// <summary>
        /// Opens the connection and creates the table once per instance. Calls made at the same
        /// moment wait for the first one, and _database is set only once the table exists.
        /// </summary>
        private async Task InitAsync()
        {
            // This check skips the lock once the connection exists; the second check inside the
            // lock covers callers that waited while another one was initializing.
            if (_database != null) return;

            await _initLock.WaitAsync();
            try
            {
                if (_database != null) return;

                var database = new SQLiteAsyncConnection(_dbPath, true);
                await database.CreateTableAsync<CacheRecord>();
                _database = database;
            }
            finally
            {
                _initLock.Release();
            }
        }

        public async Task<T?> ObtenerCacheAsync<T>(string clave)
        {
            await InitAsync();
            var record = await _database!.Table<CacheRecord>().FirstOrDefaultAsync(x => x.Clave == clave);

            // A missing key or an empty payload returns default(T), which is null for reference
            // types.
            if (record != null && !string.IsNullOrEmpty(record.PayloadJson))
            {
                return JsonConvert.DeserializeObject<T>(record.PayloadJson);
            }

            return default;
        }

        public async Task GuardarCacheAsync<T>(string clave, T datos)
        {
            await InitAsync();

            var json = JsonConvert.SerializeObject(datos);
            var record = new CacheRecord
            {
                Clave = clave,
                PayloadJson = json,
                FechaActualizacion = DateTime.UtcNow
            };

            await _database!.InsertOrReplaceAsync(record);
        }
    }
}
