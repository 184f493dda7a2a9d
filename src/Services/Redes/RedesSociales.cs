/*
 * Fetches the list of social networks, or one entry by name, from the API, sending the session's
 * bearer token when a user is logged in. Each call reads the base URL from the "ApiSettings"
 * section, requests JSON and unwraps the HttpResponse envelope. Data is returned only when the
 * envelope's Action flag is true and Data is present. Every other outcome, including any
 * exception, is logged to the console and turned into an empty list or a new empty DTO, so callers
 * receive a value instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using PELRAFEN.Services.Login;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Binder;
using PELRAFEN.Services.RedesSociales;


namespace PELRAFEN.Services.Redes
{
    public class RedesSociales : IRedesSocialesService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;
        private readonly IConfiguration _configuration;

        public RedesSociales(HttpClient httpClient, UserSessionService sessionService, IConfiguration configuration)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
            _configuration = configuration;
        }

        public async Task<List<RedSocialDTO>> GetRedesSocialesAsync()
        {
            try
            {
                // The header goes on DefaultRequestHeaders, so it stays on this HttpClient for
                // later requests; when no user is logged in, any header set earlier is left in
                // place.
                if (_sessionService.IsUserLoggedIn)
                {
                    _httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);
                }

                // GetRequiredSection throws when "ApiSettings" is absent, and a null binding makes
                // the UrlBase access throw; both land in the catch below.
                var configApiUri = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;
                var url = $"{configApiUri}/RedesSociales";

                // GetFromJsonAsync throws on a non-success status code, so error responses also
                // end in the catch.
                var response = await _httpClient.GetFromJsonAsync<HttpResponse<List<RedSocialDTO>>>(url);

                // For example, a body of {Action:false, Data:[...]} still yields an empty list,
                // because Action must be true.
                if (response != null && response.Action && response.Data != null)
                {
                    return response.Data;
                }

                return new List<RedSocialDTO>();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error obteniendo redes: " + ex.Message);
                return new List<RedSocialDTO>();
            }
        }

        public async Task<RedSocialDTO> GetRedSocialByNombreAsync(string nombre)
        {
            try
            {
                if (_sessionService.IsUserLoggedIn)
                {
                    _httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);
                }

                var configApiUri = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;
                // The name becomes the last path segment: nombre "Instagram" gives
                // {UrlBase}/RedesSociales/Instagram.
                var url = $"{configApiUri}/RedesSociales/{nombre}";

                var response = await _httpClient.GetFromJsonAsync<HttpResponse<RedSocialDTO>>(url);

                if (response != null && response.Action && response.Data != null)
                {
                    return response.Data;
                }

                // A new DTO is returned instead of null, so callers must inspect its fields to
                // tell "not found" apart from a real result.
                return new RedSocialDTO();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error obteniendo redes: " + ex.Message);
                return new RedSocialDTO();
            }
        }
    }
}
