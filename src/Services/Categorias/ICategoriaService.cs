/*
 * Declares fetching a read-only list of categories that have active plans, from a given URL.
 */
using PELRAFEN.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Categorias
{
    public interface ICategoriaService
    {
        Task<IReadOnlyList<CategoriaDto>> GetCategoriasConPlanesActivosAsync(string apiUrl);
    }
}
