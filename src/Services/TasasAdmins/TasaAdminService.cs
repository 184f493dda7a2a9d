/*
 * Fetches the active admin rate from the "/TasasAdmins" endpoint and returns the whole response
 * envelope, so the caller has to inspect its Action flag and Data. Unlike the other services,
 * there is no try/catch and no status check: the body of any response is deserialized, and network
 * or parse exceptions reach the caller. A body that deserializes to null is replaced by a new
 * empty envelope.
 */
using System;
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
using Newtonsoft.Json;


namespace PELRAFEN.Services.TasasAdmins
{
    public sealed class TasaAdminService : ITasaAdminService
    {
        private readonly HttpClient _httpClient;
        private readonly IConfiguration _configuration;
        private readonly UserSessionService _sessionService;

        public TasaAdminService(
            HttpClient httpClient,
            IConfiguration configuration,
            UserSessionService sessionService)
        {
            // Null dependencies fail at construction instead of at the first call.
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
        }

        public async Task<HttpResponse<TasaAdminDto>> GetTasaAdminActivaAsync()
        {
            // The null-conditional access means a null binding gives a null base URL, which
            // interpolates as empty, producing "/TasasAdmins".
            var apiBaseUrl = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>()?.UrlBase;
            var endpoint = $"{apiBaseUrl}/TasasAdmins";

            // The token is read from CurrentUser without checking IsUserLoggedIn; the header is
            // set only when the token is non-empty.
            var token = _sessionService.CurrentUser.Token;
            if (!string.IsNullOrEmpty(token))
            {
                _httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", token);
            }

            // The status code is not checked, so an error response body is also passed to the
            // deserializer below.
            var response = await _httpClient.GetAsync(endpoint);
            var json = await response.Content.ReadAsStringAsync();

            // A JSON body of null deserializes to null and is replaced by an empty envelope.
            return JsonConvert.DeserializeObject<HttpResponse<TasaAdminDto>>(json) 
                   ?? new HttpResponse<TasaAdminDto>();
        }
    }
}
