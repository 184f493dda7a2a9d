/*
 * Updates the user's profile and photo through the API. Both calls set the session's Bearer token
 * on the client's default headers, send their request and pass the reply to LeerRespuestaAsync.
 * That method turns a non-success status into an envelope with Action false, the status code and
 * the raw body as Message, and otherwise deserializes the body. An exception along the way becomes
 * Action false with the exception text as Message.
 */
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using PELRAFEN.Services.Login;

namespace PELRAFEN.Services.Usuario
{
    /// <summary>
    /// Profile and photo updates; a failure comes back as a response with Action false and the
    /// reason in Message.
    /// </summary>
    public class UsuarioApiService : IUsuarioApiService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;

        public UsuarioApiService(HttpClient httpClient, UserSessionService sessionService)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
        }

        public async Task<HttpResponse<UsuarioDTO>> ActualizarPerfilAsync(string url, UpdateUsuarioCommandDto command)
        {
            try
            {
                ConfigurarToken();
                // The command is serialized with Newtonsoft into a UTF-8 JSON body and sent with
                // PUT.
                var content = new StringContent(JsonConvert.SerializeObject(command), Encoding.UTF8, "application/json");
                var response = await _httpClient.PutAsync(url, content);
                return await LeerRespuestaAsync<UsuarioDTO>(response);
            }
            catch (Exception ex)
            {
                return new HttpResponse<UsuarioDTO> { Action = false, Message = ex.Message };
            }
        }

        public async Task<HttpResponse<object>> ActualizarFotoAsync(string url, FileResult foto, Guid usuarioId)
        {
            try
            {
                ConfigurarToken();
                using var stream = await foto.OpenReadAsync();
                using var content = new MultipartFormDataContent();
                var fileContent = new StreamContent(stream);
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(foto.ContentType ?? "application/octet-stream");
                // The photo goes in the field "Foto" under its own file name, and the user id goes
                // as the text field "UsuarioId" in the standard hyphenated Guid form.
                content.Add(fileContent, "Foto", foto.FileName);
                content.Add(new StringContent(usuarioId.ToString()), "UsuarioId");
                var response = await _httpClient.PostAsync(url, content);
                // Data is read as object, so any payload shape is accepted without a typed result.
                return await LeerRespuestaAsync<object>(response);
            }
            catch (Exception ex)
            {
                return new HttpResponse<object> { Action = false, Message = ex.Message };
            }
        }

        private static async Task<HttpResponse<T>> LeerRespuestaAsync<T>(HttpResponseMessage response)
        {
            // The body is read before the status check, so the text of an error reply reaches
            // Message.
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
                return new HttpResponse<T> { Action = false, StatusCode = (int)response.StatusCode, Message = body };
            // A success body of "null" gives an empty envelope, whose Action is false.
            return JsonConvert.DeserializeObject<HttpResponse<T>>(body) ?? new HttpResponse<T>();
        }

        /// <summary>
        /// Changes the header only for a logged-in session with a non-empty token; otherwise the
        /// client's previous header stays.
        /// </summary>
        private void ConfigurarToken()
        {
            if (_sessionService.IsUserLoggedIn && !string.IsNullOrEmpty(_sessionService.CurrentUser.Token))
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);
        }
    }
}
