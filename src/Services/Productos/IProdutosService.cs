/*
 * Declares fetching product catalog entries from a given URL. Implementations and callers must use
 * the spelling GetCatalogoAync.
 */
using PELRAFEN.DTOs;
using PELRAFEN.Models;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Productos
{
    public interface IProdutosService
    {
        Task<List<CatalogoDTO>> GetCatalogoAync(string apiUrl);
    }
}
