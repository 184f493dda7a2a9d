/*
 * Reads a user's notifications and unread count, and marks a notification as read, through the
 * API's Notificacion endpoints. The base URL is read once from "ApiSettings" in the constructor.
 * Each call puts the session's bearer token on the HttpClient when a user is logged in. Every
 * failure is written to the console and turned into an empty list, zero or false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.Services.Login;

namespace PELRAFEN.Services.Notificaciones
{
    public class NotificacionesService : INotificacionesService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;
        private readonly IConfiguration _configuration;
        private readonly string _baseUrl;

        public NotificacionesService(HttpClient httpClient, UserSessionService sessionService, IConfiguration configuration)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
            _configuration = configuration;
            var apiSettings = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>();

            _baseUrl = Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS
                ? apiSettings.UrlBase.Replace("10.0.2.2", "localhost")
                : apiSettings.UrlBase;
        }

        public async Task<List<NotificacionResponse>> GetNotificacionesByUsuarioIdAsync(string usuarioId)
        {
            try
            {
                // The header is overwritten without being cleared first, and when no user is
                // logged in, a header set earlier on this client stays in place.
                if (_sessionService.IsUserLoggedIn)
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);

                // usuarioId goes into the query string as given, without URL encoding.
                var endpoint = $"{_baseUrl}/Notificacion/GetByUsuarioId?usuarioId={usuarioId}";
                var response = await _httpClient.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<HttpResponse<List<NotificacionResponse>>>(content);
                    // A success status with a null envelope or null Data falls through to the
                    // empty list below.
                    if (result != null && result.Data != null)
                    {
                        return result.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error obteniendo notificaciones: {ex.Message}");
            }

            return new List<NotificacionResponse>();
        }
        public async Task<int> GetSinLeerCountAsync(string usuarioId)
        {
            try
            {
                if (_sessionService.IsUserLoggedIn)
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);

                var endpoint = $"{_baseUrl}/Notificacion/GetSinLeerCount?usuarioId={usuarioId}";
                var response = await _httpClient.GetAsync(endpoint);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<HttpResponse<int>>(content);
                    // For a non-null envelope with no data value, Data holds the default int, 0.
                    if (result != null)
                    {
                        return result.Data;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error obteniendo conteo de notificaciones: {ex.Message}");
            }

            return 0;
        }

        public async Task<bool> MarcarComoLeidaAsync(Guid notificacionId)
        {
            try
            {
                if (_sessionService.IsUserLoggedIn)
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);

                // The id is sent in a JSON body as MarcarNotificacionLeidaCommand, not in the URL,
                // and the result reflects only the HTTP status.
                var command = new MarcarNotificacionLeidaCommand { NotificacionId = notificacionId };
                var json = JsonConvert.SerializeObject(command);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                var endpoint = $"{_baseUrl}/Notificacion/MarcarLeida";
                var response = await _httpClient.PostAsync(endpoint, content);

                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error marcando notificación como leída: {ex.Message}");
                return false;
            }
        }
    }
}
