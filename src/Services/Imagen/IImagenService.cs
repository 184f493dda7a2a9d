/*
 * Declares fetching image records from a caller-supplied URL as a collection.
 */
using PELRAFEN.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Imagen
{
    public interface IImagenService
    {
        Task<ICollection<ImagenDTO>> GetImagenesAsync(string apiUrl);
    }
}
