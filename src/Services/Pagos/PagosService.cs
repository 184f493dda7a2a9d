/*
 * Calls the payments API for the current user. Each call first copies the session's Bearer token
 * onto the client's default headers and then reads or posts. The reads share LeerAsync, which
 * returns the envelope's Data or null. The methods-of-payment list and the history turn null into
 * empty results, while GetDetallePagoAsync returns null as it is. The payment report and the
 * receipt upload post to fixed paths under ApiSettings:UrlBase, while the reads take full URLs
 * from the caller.
 */
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using PELRAFEN.Services.Login;

namespace PELRAFEN.Services.Pagos
{
    /// <summary>
    /// Payment methods, the account to pay into, the payment report with its receipt and the
    /// history; failures give empty results.
    /// </summary>
    public class PagosService : IPagosService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;
        private readonly IConfiguration _configuration;

        public PagosService(HttpClient httpClient, UserSessionService sessionService, IConfiguration configuration)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
            _configuration = configuration;
        }

        /// <summary>
        /// A failed read gives an empty ObservableCollection rather than null.
        /// </summary>
        public async Task<ObservableCollection<TipoPagoDto>> GetMetodosPagoAsync(string url)
        {
            var data = await LeerAsync<List<TipoPagoDto>>(url);
            return data != null ? new ObservableCollection<TipoPagoDto>(data) : new ObservableCollection<TipoPagoDto>();
        }

        /// <summary>
        /// Returns null when the account can't be read, so the caller has to check before using it.
        /// </summary>
        public async Task<TipoPagoDetalleDto> GetDetallePagoAsync(string url)
        {
            return await LeerAsync<TipoPagoDetalleDto>(url);
        }

        public async Task<HistorialPagosResponseDto> GetPagosUsuarioAsync(string url)
        {
            return await LeerAsync<HistorialPagosResponseDto>(url) ?? new HistorialPagosResponseDto();
        }

        /// <summary>
        /// Sent with System.Text.Json, so the wrapper goes as "pagoDto", as CrearPagoRequest names it.
        /// </summary>
        public async Task<bool> ReportarPagoAsync(CrearPagoRequest pagoRequest)
        {
            try
            {
                ConfigurarToken();
                // Success is judged only by the HTTP status; the response body is never read.
                var response = await _httpClient.PostAsJsonAsync($"{UrlBase()}/Pagos", pagoRequest);
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error reportando pago: {ex.Message}");
                return false;
            }
        }

        public async Task<HttpResponse<string>> UploadComprobanteAsync(FileResult file)
        {
            try
            {
                ConfigurarToken();
                // The stream and the multipart content are disposed when the method returns, after
                // the upload and the reading of the reply are done.
                using var stream = await file.OpenReadAsync();
                using var content = new MultipartFormDataContent();
                var fileContent = new StreamContent(stream);
                // A file that reports no content type is sent as generic binary.
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType ?? "application/octet-stream");
                // The file goes in the multipart field "Archivo" under its own file name.
                content.Add(fileContent, "Archivo", file.FileName);
                var response = await _httpClient.PostAsync($"{UrlBase()}/Files/UploadComprobante", content);
                var body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    return new HttpResponse<string> { Action = false, StatusCode = (int)response.StatusCode, Message = body };
                // A success body that deserializes to null yields an empty envelope, whose Action
                // is false.
                return JsonConvert.DeserializeObject<HttpResponse<string>>(body) ?? new HttpResponse<string>();
            }
            catch (Exception ex)
            {
                // Exceptions, such as a file that can't be opened, come back with Action false and
                // StatusCode left at 0.
                return new HttpResponse<string> { Action = false, Message = ex.Message };
            }
        }

        private async Task<T> LeerAsync<T>(string url) where T : class
        {
            try
            {
                ConfigurarToken();
                var response = await _httpClient.GetAsync(url);
                if (!response.IsSuccessStatusCode) return null;
                var content = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<HttpResponse<T>>(content)?.Data;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error en pagos: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// The base URL is read on every call. GetRequiredSection throws if ApiSettings is missing,
        /// and both callers run it inside their try block.
        /// </summary>
        private string UrlBase() => _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;

        /// <summary>
        /// Only a logged-in session with a non-empty token changes the header; otherwise the client
        /// keeps whatever header it already had.
        /// </summary>
        private void ConfigurarToken()
        {
            if (_sessionService.IsUserLoggedIn && !string.IsNullOrEmpty(_sessionService.CurrentUser.Token))
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);
        }
    }
}
