/*
 * Loads the signed-in user's requests, newest first, and the categories that have active plans.
 * The newest request fills SolicitudEnCurso, and TieneSolicitud with its inverse SinSolicitud
 * tells the page whether a request exists. CargarAsync runs once from the constructor and does
 * nothing without a signed-in user. Choosing a category navigates to its plans, with the id and
 * title in the query string.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Categorias;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Solicitudes;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The client's requests, the latest in the card, and the categories to start a new one.
    /// </summary>
    public partial class FinanciamientoViewModel : ObservableObject
    {
        private readonly ISolicitudesService _solicitudesService;
        private readonly ICategoriaService _categoriaService;
        private readonly UserSessionService _sessionService;
        private readonly string _urlBase;

        public CtrlSolicitudViewModel SolicitudEnCurso { get; } = new();

        [ObservableProperty] private ObservableCollection<SolicitudDto> solicitudes = new();
        [ObservableProperty] private ObservableCollection<CategoriaDto> categorias = new();
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(SinSolicitud))]
        private bool tieneSolicitud;
        [ObservableProperty] private bool isBusy;

        public bool SinSolicitud => !TieneSolicitud;

        public FinanciamientoViewModel(ISolicitudesService solicitudesService, ICategoriaService categoriaService,
            UserSessionService sessionService, IConfiguration configuration)
        {
            _solicitudesService = solicitudesService;
            _categoriaService = categoriaService;
            _sessionService = sessionService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;

            _ = CargarAsync();
        }

        private async Task CargarAsync()
        {
            if (!_sessionService.IsUserLoggedIn) return;
            try
            {
                IsBusy = true;
                var lista = await _solicitudesService.GetSolicitudAsync($"{_urlBase}/Solicitudes/Usuario/{_sessionService.CurrentUser.UsuarioId}");
                Solicitudes = new ObservableCollection<SolicitudDto>(lista.OrderByDescending(s => s.FechaCreacion));
                TieneSolicitud = Solicitudes.Count > 0;
                // Solicitudes[0] is the newest after the sort above. When the list is empty, the
                // card is left as it was.
                if (TieneSolicitud)
                    SolicitudEnCurso.Cargar(Solicitudes[0]);
                // Categories load only after the requests call has completed.
                Categorias = new ObservableCollection<CategoriaDto>(await _categoriaService.GetCategoriasConPlanesActivosAsync($"{_urlBase}/Categorias/ConPlanesActivos"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private Task VerCuotas() => Shell.Current.GoToAsync("PagosPage");

        [RelayCommand]
        private async Task SeleccionarCategoria(CategoriaDto categoria)
        {
            // The title is URL-escaped so that spaces and "&" keep the query string intact. A null
            // title is sent as empty.
            if (categoria != null)
                await Shell.Current.GoToAsync($"PlanesPorCategoriaPage?CategoriaId={categoria.CategoriaId}&Titulo={Uri.EscapeDataString(categoria.Titulo ?? string.Empty)}");
        }
    }
}
