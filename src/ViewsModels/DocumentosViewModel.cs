/*
 * Builds one row for every Tipo_Documento value, each matched with the newest uploaded file of
 * that type, and lets the user upload a file for a row. CargarAsync runs from the constructor and
 * again after each successful upload. With internet it reads the server list and refreshes the
 * cache from it; without internet it reads the cached copy. An upload needs a signed-in user and
 * internet, and it is always sent with status E.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PELRAFEN.DTOs;
using PELRAFEN.Models;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Documentos;
using PELRAFEN.Services.Local;
using PELRAFEN.Services.Login;
using PELRAFEN.Utilities.Enums;
using PELRAFEN.Views.Popups;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// One row per document type with the status of its file. The list is kept in the local
    /// cache and shown from it when offline.
    /// </summary>
    public partial class DocumentosViewModel : ObservableObject
    {
        /// <summary>
        /// The key under which the last server list is stored, and read back when offline.
        /// </summary>
        private const string CacheKey = "documentos_usuario";

        private readonly IDocumentosService _documentosService;
        private readonly ILocalCacheService _cacheService;
        private readonly IConnectivity _connectivity;
        private readonly UserSessionService _sessionService;
        private readonly IAlertService _alertService;

        [ObservableProperty] private ObservableCollection<DocumentoDTO> documentos = new();
        [ObservableProperty] private bool isOffline;
        [ObservableProperty] private bool isBusy;

        public DocumentosViewModel(IDocumentosService documentosService, ILocalCacheService cacheService, IConnectivity connectivity,
            UserSessionService sessionService, IAlertService alertService)
        {
            _documentosService = documentosService;
            _cacheService = cacheService;
            _connectivity = connectivity;
            _sessionService = sessionService;
            _alertService = alertService;
            _ = CargarAsync();
        }

        private async Task CargarAsync()
        {
            try
            {
                IsBusy = true;
                // Only NetworkAccess.Internet counts as online; any other access level reads the
                // cache.
                IsOffline = _connectivity.NetworkAccess != NetworkAccess.Internet;
                var subidos = IsOffline
                    ? await _cacheService.ObtenerCacheAsync<List<Documento>>(CacheKey)
                    : await _documentosService.GetDocumentosByUserId();
                // The service gives null when the call fails; that keeps the saved list as it was.
                if (!IsOffline && subidos != null)
                    await _cacheService.GuardarCacheAsync(CacheKey, subidos);
                // With nothing cached and no server answer, every row shows as PENDIENTE.
                subidos ??= new List<Documento>();

                Documentos = new ObservableCollection<DocumentoDTO>(Enum.GetValues<Tipo_Documento>().Select(tipo =>
                {
                    // When several files share a type, the newest by FechaCreacion is shown. With
                    // no file, the row keeps Guid.Empty as its id.
                    var documento = subidos.Where(d => d.Tipo == tipo).OrderByDescending(d => d.FechaCreacion).FirstOrDefault();
                    // A missing file, or a status that does not parse as EstatusCodeDocumentos,
                    // shows as PENDIENTE. The display name is the enum name with underscores
                    // turned into spaces.
                    return new DocumentoDTO
                    {
                        Id = documento?.Id ?? Guid.Empty,
                        Tipo = tipo,
                        Nombre = tipo.ToString().Replace('_', ' '),
                        FileName = documento?.FileName,
                        // The letter codes and the status names are declared in the same order.
                        Estatus = documento != null && Enum.TryParse<EstatusCodeDocumentos>(documento.Estatus, out var codigo)
                            ? ((EstatusDocumentos)codigo).ToString()
                            : EstatusDocumentos.PENDIENTE.ToString()
                    };
                }));
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task SubirDocumento(DocumentoDTO fila)
        {
            if (fila == null || !_sessionService.IsUserLoggedIn) return;
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await _alertService.ShowAlertAsync("Documentos", "Necesitas conexión a internet para subir documentos.");
                return;
            }

            // The action sheet's result chooses the source. Any other result, such as closing the
            // sheet, leaves archivo null and ends the command.
            var opcion = await Shell.Current.CurrentPage.ShowPopupAsync(new RalsarexActionSheet(fila.Nombre)) as string;
            FileResult archivo = opcion switch
            {
                "Camara" => await MediaPicker.Default.CapturePhotoAsync(),
                "Archivo" => await FilePicker.Default.PickAsync(),
                _ => null
            };
            if (archivo == null) return;

            try
            {
                IsBusy = true;
                using var stream = await archivo.OpenReadAsync();
                // fila.Id is sent as the document id, which is Guid.Empty for a type with no file
                // yet. The stream is disposed when the try block ends.
                var subido = await _documentosService.UploadFileAsync(stream, new Documento
                {
                    Id = fila.Id,
                    Tipo = fila.Tipo,
                    UsuarioId = _sessionService.CurrentUser.UsuarioId,
                    Estatus = EstatusCodeDocumentos.E.ToString(),
                    FileName = archivo.FileName
                });
                // On failure the method returns from inside try, so the list is not reloaded.
                if (!subido)
                {
                    await _alertService.ShowErrorAsync("No se pudo subir el documento.");
                    return;
                }
                await _alertService.ShowToastAsync("Documento enviado a revisión");
            }
            finally
            {
                IsBusy = false;
            }
            // Runs after IsBusy is cleared; CargarAsync then sets it again for its own load.
            await CargarAsync();
        }
    }
}
