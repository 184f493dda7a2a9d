/*
 * Declares loading comments from a URL into an observable collection that a UI can bind to
 * directly.
 */
using PELRAFEN.DTOs;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Net.Http.Json;

namespace PELRAFEN.Services.Comentarios
{
    public interface IComentariosService
    {
        Task<ObservableCollection<ComentariosDTO>> GetComentariosAsync(string apiUrl);
    }
}
