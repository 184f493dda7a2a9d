/*
 * Fetches comments from a URL given by the caller, after putting the logged-in user's bearer token
 * from UserSessionService on the HttpClient's default headers. The body's "data" member is turned
 * back into JSON text and read into an ObservableCollection, and a non-success status gives an
 * empty collection. LimpiarCabeceraToken removes the Authorization header again.
 */
using System;
using System.Collections.ObjectModel;

using System.Threading.Tasks;
using PELRAFEN.DTOs;
using Newtonsoft.Json;
using System.Text.Json.Nodes;
using PELRAFEN.HttpResponse;
using System.Net.Http;
using PELRAFEN.Services.Login;
using System.Net.Http.Headers;

namespace PELRAFEN.Services.Comentarios
{
    public class ComentariosService : IComentariosService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;

        public ComentariosService(HttpClient httpClient, UserSessionService sessionService)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
        }

        public async Task<ObservableCollection<ComentariosDTO>> GetComentariosAsync(string apiUrl)
        {
            await ConfigurarToken();
            var response = await _httpClient.GetAsync(apiUrl);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                // The body must be an object with a "data" member; if that member is missing, the
                // indexer yields null and calling ToString on it throws a NullReferenceException
                // instead of returning an empty collection.
                var dataJson = JsonNode.Parse(content)!["data"]!.ToString();
                return JsonConvert.DeserializeObject<ObservableCollection<ComentariosDTO>>(dataJson);
            }
            else
            {
                return new ObservableCollection<ComentariosDTO>();
            }
        }
        public void LimpiarCabeceraToken()
        {
            _httpClient.DefaultRequestHeaders.Authorization = null;
        }
        private async Task ConfigurarToken()
        {
            var token = _sessionService.IsUserLoggedIn ? _sessionService.CurrentUser.Token : string.Empty;

            if (!string.IsNullOrEmpty(token))
            {
                // Setting the default header affects every later request sent through this
                // HttpClient instance; with no token, the header the client already has is kept.
                _httpClient.DefaultRequestHeaders.Authorization = null;
                _httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", token);
            }
        }
    }
}
