/*
 * Fetches the landing banners. It sets the session's Bearer token on the client when a user is
 * logged in, sends a GET to the given URL and unwraps Data from the HttpResponse envelope. A
 * non-success status, a null Data and an exception all end in the same empty list, so a caller
 * cannot tell a failure from having no banners.
 */
using System.Net.Http.Headers;
using Newtonsoft.Json;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using PELRAFEN.Services.Login;

namespace PELRAFEN.Services.Banners
{
    /// <summary>
    /// Reads the landing banners; any failure gives an empty list.
    /// </summary>
    public class BannerService : IBannerService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;

        public BannerService(HttpClient httpClient, UserSessionService sessionService)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
        }

        public async Task<List<BannerDTO>> GetBannersAsync(string apiUrl)
        {
            try
            {
                // Sets the header on the client's default headers, so it stays in place for later
                // requests through this client.
                ConfigurarToken();
                var response = await _httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<HttpResponse<List<BannerDTO>>>(content);
                    if (result?.Data != null) return result.Data;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error obteniendo banners: {ex.Message}");
            }
            return new List<BannerDTO>();
        }

        private void ConfigurarToken()
        {
            // Needs both a logged-in session and a non-empty token; otherwise the header already
            // on the client is left unchanged.
            if (_sessionService.IsUserLoggedIn && !string.IsNullOrEmpty(_sessionService.CurrentUser.Token))
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);
        }
    }
}
