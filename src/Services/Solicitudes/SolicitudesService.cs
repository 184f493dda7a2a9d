/*
 * Creates requests through POST and reads them through GET against URLs supplied by the caller.
 * Creation uses a token passed in by the caller and lets exceptions escape, turning a 401 into an
 * HttpRequestException so the caller can react, for example by logging out. Reading uses the
 * session token through ConfigurarToken and accepts three JSON shapes, tried in turn: an envelope
 * holding one item, a bare array and an envelope holding a list. The first non-empty match wins,
 * and every failure gives an empty collection.
 */
using System.Collections.ObjectModel;
using System.Net;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Binder;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using PELRAFEN.Services.Login;
using Newtonsoft.Json;
using System.Net.Http.Json;

namespace PELRAFEN.Services.Solicitudes
{
    public class SolicitudesService : ISolicitudesService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;

        public SolicitudesService(HttpClient httpClient, UserSessionService sessionService)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
        }

        /// <summary>
        /// Uses the token argument instead of the session, and sets it on the shared default
        /// headers even when it is empty.
        /// </summary>
        public async Task<bool> CrearSolicitudAsync(string url, CreateSolicitudCommand command, string token)
        {
            try
            {
                // Configurar headers
                _httpClient.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

                // Enviar JSON directamente
                var response = await _httpClient.PostAsJsonAsync(url, command);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    // Leer error para debug
                    var errorContent = await response.Content.ReadAsStringAsync();
                    Console.WriteLine("Error API: " + errorContent);

                    // Only 401 raises an exception, with message "401 Unauthorized"; any other
                    // failure status returns false after logging the body.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        throw new HttpRequestException("401 Unauthorized");

                    return false;
                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so network errors and the 401 both
                // reach the caller unchanged.
                throw; // Re-throw para que el ViewModel decida qué hacer (logout)
            }
        }

        public async Task<ObservableCollection<SolicitudDto>> GetSolicitudAsync(string apiUrl)
        {
            // Called before the try, so anything it throws is not caught here.
            await ConfigurarToken();

            try
            {
                var response = await _httpClient.GetAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    System.Console.WriteLine($"[API RESPONSE] Solicitudes: {json}");

                    // Order matters: a bare array or an envelope whose Data is an array makes this
                    // single-item parse throw, and the empty catch moves on to the next shape.
                    try
                    {
                        var singleResponse = JsonConvert.DeserializeObject<PELRAFEN.HttpResponse.HttpResponse<SolicitudDto>>(json);
                        if (singleResponse?.Data != null)
                            return new ObservableCollection<SolicitudDto> { singleResponse.Data };
                    }
                    catch { }

                    try
                    {
                        // Handles a bare JSON array; an empty array is skipped and falls through
                        // to the envelope attempt.
                        var list = JsonConvert.DeserializeObject<List<SolicitudDto>>(json);
                        if (list != null && list.Count > 0)
                            return new ObservableCollection<SolicitudDto>(list);
                    }
                    catch { }

                    try
                    {
                        // Handles {Data:[...]}; Action is not checked here, so items are returned
                        // even when Action is false.
                        var wrapped = JsonConvert.DeserializeObject<PELRAFEN.HttpResponse.HttpResponse<List<SolicitudDto>>>(json);
                        if (wrapped?.Data != null && wrapped.Data.Count > 0)
                            return new ObservableCollection<SolicitudDto>(wrapped.Data);
                    }
                    catch { }
                }
                else
                {
                    System.Console.WriteLine($"[API ERROR] Status: {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"[SERVICE ERROR] {ex.Message}");
            }

            // Reached when the status fails, when no shape yields items, or after a logged
            // exception.
            return new ObservableCollection<SolicitudDto>();
        }

        /// <summary>
        /// When the user is logged out or the token is empty, the existing Authorization header is
        /// left unchanged.
        /// </summary>
        private async Task ConfigurarToken()
        {
            var token = _sessionService.IsUserLoggedIn ? _sessionService.CurrentUser.Token : string.Empty;
            
            if (!string.IsNullOrEmpty(token))
            {
                _httpClient.DefaultRequestHeaders.Authorization = null;
                _httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            }
        }
    }
}
