/*
 * Fetches the current user's referrals from an HTTP API and turns each one into a display row with
 * a status label, a reward amount and a color. When a session exists, a bearer token is set on the
 * shared client, and the URL is built from the "ApiSettings" configuration section. Each record
 * then goes through the two switch helpers. Any exception, or a response without Action set or
 * without data, yields an empty list.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Graphics;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Referidos;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;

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
        try
        {
            if (_sessionService.IsUserLoggedIn)
            {
                // The token is set on DefaultRequestHeaders, so it stays on every later request
                // made through this HttpClient instance.
                _httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);
            }

            var usuarioId = _sessionService.CurrentUser?.UsuarioId;

            var apiSettings = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>();
            var url = $"{apiSettings.UrlBase}/Referidos?usuarioId={usuarioId}";

            // With no logged-in user there is no id, so no request is sent and the caller gets an
            // empty list.
            if (!usuarioId.HasValue)
                return new List<ReferidoUiDto>();

            var response = await _httpClient.GetFromJsonAsync<HttpResponse<List<ReferidoDto>>>(url);

            if (response != null && response.Action && response.Data != null)
            {
                // Only status "A" earns 50.00. For example, a record with Estatus "P" becomes
                // PENDIENTE, orange and 0.00.
                return response.Data.Select(r => new ReferidoUiDto
                {
                    Nombre = r.Nombre_Referido ?? "",
                    FechaRegistro = r.FechaCreacion,
                    Estatus = MapearEstatus(r.Estatus),
                    Recompensa = r.Estatus == "A" ? 50.00m : 0.00m,
                    ColorEstatus = ObtenerColor(r.Estatus)
                }).ToList();
            }
        }
        catch (Exception)
        {
        }

        return new List<ReferidoUiDto>();
    }

    /// <summary>
    /// Any code other than the three letters, null included, maps to DESCONOCIDO.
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
    /// The colors follow the same codes as MapearEstatus, and unmatched codes get gray.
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
