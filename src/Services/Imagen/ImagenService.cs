/*
 * Fetches image entries from a URL given by the caller, after setting the logged-in user's bearer
 * token on the HttpClient's default headers. The response's "data" member is turned back into JSON
 * text and read into a List of ImagenDTO, and a non-success status returns an empty list.
 */
using Newtonsoft.Json;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using PELRAFEN.Services.Login;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using System.Text.Json.Nodes;

namespace PELRAFEN.Services.Imagen
{
    public class ImagenService : IImagenService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;

        public ImagenService(HttpClient httpClient, UserSessionService sessionService)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
        }

        public async Task<ICollection<ImagenDTO>> GetImagenesAsync(string apiUrl)
        {
            await ConfigurarToken();
            var response = await _httpClient.GetAsync(apiUrl);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                // A body without a "data" member makes this line throw, and the exception reaches
                // the caller because nothing here catches it.
                var dataJson = JsonNode.Parse(content)!["data"]!.ToString();
                return JsonConvert.DeserializeObject<List<ImagenDTO>>(dataJson);
            }
            else
            {
                return new List<ImagenDTO>();
            }
        }
        private async Task ConfigurarToken()
        {
            var token = _sessionService.IsUserLoggedIn ? _sessionService.CurrentUser.Token : string.Empty;
            // An empty token leaves in place whatever Authorization header the client already has.
            if (!string.IsNullOrEmpty(token))
            {
                _httpClient.DefaultRequestHeaders.Authorization = null;
                _httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", token);
            }
        }
    }
}
