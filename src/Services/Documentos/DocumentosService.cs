/*
 * Uploads a user's document file and lists the current user's documents through the API, with its
 * base URL read from the "ApiSettings" configuration section. Each call first sets the session's
 * bearer token on the HttpClient and then builds its endpoint from UrlBase. The upload posts a
 * multipart form holding the file and its fields, and it reports only success or failure. The
 * listing unwraps the server's HttpResponse envelope and shows any exception in a popup.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using PELRAFEN.AppConfiguration;
using PELRAFEN.HttpResponse;
using PELRAFEN.Models;
using PELRAFEN.Services.Login;
using PELRAFEN.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Documentos
{
    public class DocumentosService : IDocumentosService
    {
        private readonly HttpClient _httpClient;
        private readonly UserSessionService _sessionService;
        private readonly IConfiguration _configuration;

        public DocumentosService(HttpClient httpClient, UserSessionService sessionService, IConfiguration configuration)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;
            _configuration = configuration;
        }

        public async Task<bool> UploadFileAsync(Stream fileStreamLocal, Documento documento)
        {
            try
            {
                await ConfigurarToken();
                var apiSettings = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>();
                string baseEndpoint = $"{apiSettings.UrlBase}/Files/UploadLocal";

                // Rewinds a seekable stream so that a stream already read is sent from its start;
                // a non-seekable stream is sent from its current position.
                if (fileStreamLocal.CanSeek) fileStreamLocal.Position = 0;

                using var content = new MultipartFormDataContent();
                var fileContent = new StreamContent(fileStreamLocal);
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // The file part is named "Archivo", carries documento.FileName as its file name
                // and is sent as generic binary content.
                content.Add(fileContent, "Archivo", documento.FileName);

                // Se envían como si fueran Fields de un form
                content.Add(new StringContent(documento.Tipo.ToString()), "Tipo");
                content.Add(new StringContent(documento.UsuarioId.ToString()), "UsuarioId");
                // A null Estatus is sent as "A".
                content.Add(new StringContent(documento.Estatus ?? "A"), "Estatus");
                // Id is added only for a non-empty Guid, so a new document whose Id is Guid.Empty
                // is posted without that field.
                if (documento.Id != Guid.Empty)
                {
                    content.Add(new StringContent(documento.Id.ToString()), "Id");
                }

                var response = await _httpClient.PostAsync(baseEndpoint, content);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // No lanzar excepción para no romper flujo de UI, solo retornar false
                return false;
            }
        }

        public async Task<List<Documento>> GetDocumentosByUserId()
        {
            try
            {
                await ConfigurarToken();
                var apiSettings = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>();
                string baseEndpoint = $"{apiSettings.UrlBase}/Files/GetFilesByUser";
                var response = await _httpClient.GetAsync(baseEndpoint);
                // A non-success HTTP status or an envelope without Data gives null, while an
                // envelope with Data whose StatusCode is not 200 gives an empty list, so callers
                // see three different outcomes.
                if (!response.IsSuccessStatusCode) return null;

                var result = await response.Content.ReadAsStringAsync();
                var documentos = JsonConvert.DeserializeObject<HttpResponse<List<Documento>>>(result);
                if (documentos?.Data == null) return null;

                if (documentos.StatusCode.Equals(200))
                {
                    return documentos.Data;
                }
                return new List<Documento>();
            }
            catch (Exception ex)
            {
                // Any exception, including a missing ApiSettings section, is shown in a
                // MensajePopup on the current main page, and an empty list is returned after that.
                var popup = new MensajePopup("Error", ex.Message, "Aceptar");
                await Application.Current.MainPage.ShowPopupAsync(popup);

                return new List<Documento>();
            }
        }
        private async Task ConfigurarToken()
        {
            var token = _sessionService.IsUserLoggedIn ? _sessionService.CurrentUser.Token : string.Empty;

            if (!string.IsNullOrEmpty(token))
            {
                // Clears and then sets the bearer header on this client instance; with no
                // logged-in user, the header already present is left unchanged.
                _httpClient.DefaultRequestHeaders.Authorization = null;
                _httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", token);
            }
        }
    }
}
