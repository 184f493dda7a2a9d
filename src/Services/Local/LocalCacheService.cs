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
    /// One cached item per key. Clave is the primary key, so saving an existing key overwrites it.
    /// </summary>
    public class CacheRecord
    {
        [PrimaryKey]
        public string Clave { get; set; } = string.Empty;
        public string PayloadJson { get; set; } = string.Empty;
        /// <summary>
        /// Written as UtcNow on every save. Entries never expire on their own.
        /// </summary>
        public DateTime FechaActualizacion { get; set; }
    }

    public class LocalCacheService : ILocalCacheService
    {
        private SQLiteAsyncConnection? _database;
        private readonly string _dbPath;

        public LocalCacheService()
        {
            _dbPath = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "pelrafen_document_cache.db3");
        }

        /// <summary>
        /// Opens the connection and creates the table once per instance. Two calls made at the same
        /// moment can both get past the null check.
        /// </summary>
        private async Task InitAsync()
        {
            if (_database != null) return;

            _database = new SQLiteAsyncConnection(_dbPath, true);
            await _database.CreateTableAsync<CacheRecord>();
        }

        public async Task<T?> ObtenerCacheAsync<T>(string clave)
        {
            await InitAsync();
            var record = await _database!.Table<CacheRecord>().FirstOrDefaultAsync(x => x.Clave == clave);

            // A missing key or an empty payload gives default(T), which is null for reference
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

            // Insert or replace by Clave, so the last write wins.
            await _database!.InsertOrReplaceAsync(record);
        }
    }
}
