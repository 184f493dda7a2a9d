/*
 * Declares user updates against caller-supplied URLs, each wrapped in HttpResponse. A profile
 * change is driven by a command and returns the updated user. A photo upload sends a picked file
 * for a given user id.
 */
using Microsoft.Maui.Storage;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;


namespace PELRAFEN.Services.Usuario
{
    public interface IUsuarioApiService
    {
        Task<HttpResponse<UsuarioDTO>> ActualizarPerfilAsync(string url, UpdateUsuarioCommandDto command);
        Task<HttpResponse<object>> ActualizarFotoAsync(string url, FileResult foto, Guid usuarioId);
    }
}
