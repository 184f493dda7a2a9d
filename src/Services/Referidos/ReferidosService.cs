/*
 * Loads the logged-in user's referrals and turns them into UI rows with a status label, a reward
 * amount and a color. The steps are a connectivity check, attaching the token, reading the user
 * id, building the query URL, the GET request, Newtonsoft deserialization of the envelope and a
 * projection that uses MapearEstatus and ObtenerColor. No internet, no user id, a non-success
 * status, an unsuccessful envelope or any exception all give an empty list.
 */
using PELRAFEN.DTOs;
using PELRAFEN.AppConfiguration;
using PELRAFEN.HttpResponse;
using PELRAFEN.Services.Login;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Binder;


namespace PELRAFEN.Services.Referidos
{
    public class ReferidosService : IReferidosService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;
        private readonly IConfiguration _configuration;

        public ReferidosService(HttpClient httpClient, UserSessionService sessionService, IConfiguration configuration)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
            _configuration = configuration;
        }

        public async Task<List<ReferidoUiDto>> ObtenerReferidosAsync()
        {
            // Returns before any request when the device lacks internet access.
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                return new List<ReferidoUiDto>();

            try
            {
                // 1. Inyectamos el token
                if (_sessionService.IsUserLoggedIn && _sessionService.CurrentUser != null)
                {
                    _httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);
                }

                var usuarioId = _sessionService.CurrentUser?.UsuarioId;

                // A missing session user makes usuarioId null, which ends here with no request
                // sent.
                if (usuarioId == null)
                    return new List<ReferidoUiDto>();

                // 2. Ruta REAL: Referidos?usuarioId={guid}
                var apiConfig = _configuration.GetRequiredSection("ApiSettings")
                    .Get<ApiConfigurationSetting>();

                // The id is formatted into the query string, giving
                // {UrlBase}/Referidos?usuarioId={id}.
                var routePath = $"{apiConfig.UrlBase}/Referidos?usuarioId={usuarioId}";

                // 3. Ejecutamos la petición
                var response = await _httpClient.GetAsync(routePath);

                // A non-success status skips parsing and falls through to the empty list at the
                // end.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var result = Newtonsoft.Json.JsonConvert.DeserializeObject<PELRAFEN.HttpResponse.HttpResponse<List<ReferidoDto>>>(content);

                    // Each referral is projected by status code: "A" gives "APROBADO", a reward of
                    // 50.00 and green; "P" gives "PENDIENTE", 0.00 and orange; "R" gives
                    // "RECHAZADO", 0.00 and red; any other code gives "DESCONOCIDO", 0.00 and
                    // gray.
                    if (result != null && result.Action && result.Data != null)
                    {
                        // Retornamos la lista ya mapeada a formato de UI
                        return result.Data.Select(r => new ReferidoUiDto
                        {
                            Nombre = r.Nombre_Referido,
                            FechaRegistro = r.FechaCreacion,
                            Estatus = MapearEstatus(r.Estatus),
                            Recompensa = r.Estatus == "A" ? 50.00m : 0.00m,
                            ColorEstatus = ObtenerColor(r.Estatus)
                        }).ToList();
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached after a failed status, an envelope without Action or Data, or a swallowed
            // exception.
            return new List<ReferidoUiDto>();
        }

        /// <summary>
        /// A null code also matches the discard arm, so it shows as "DESCONOCIDO".
        /// </summary>
        private string MapearEstatus(string estatus)
        {
            return estatus switch
            {
                "A" => "APROBADO",
                "P" => "PENDIENTE",
                "R" => "RECHAZADO",
                _ => "DESCONOCIDO"
            };
        }

        /// <summary>
        /// Uses the same codes as MapearEstatus, so a new status code needs an arm in both switches
        /// to keep its text and color matched.
        /// </summary>
        private Color ObtenerColor(string estatus)
        {
            return estatus switch
            {
                "A" => Colors.Green,
                "P" => Colors.Orange,
                "R" => Colors.Red,
                _ => Colors.Gray
            };
        }
    }
}
