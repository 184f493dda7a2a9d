/*
 * Declares a generic keyed local cache: data is stored under a key and read back by the same key.
 */
using System.Threading.Tasks;

namespace PELRAFEN.Services.Local
{
    public interface ILocalCacheService
    {
        Task<T> ObtenerCacheAsync<T>(string clave);
        Task GuardarCacheAsync<T>(string clave, T datos);
    }
}
