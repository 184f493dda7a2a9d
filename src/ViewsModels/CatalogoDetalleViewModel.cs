/*
 * Loads a plan when Shell navigation sets the PlanId query value. It fetches the plan, its images
 * and the products of its details, each from a URL built on ApiSettings:UrlBase. The Solicitar
 * command sends a request for the loaded plan. Without a session it sends the user to the login
 * route, and a 401 failure logs the user out and restarts the app. IsBusy is shared by loading and
 * requesting, so a request can't start while the plan is loading.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Catalogo;
using PELRAFEN.Services.Imagen;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Solicitudes;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// A plan with its images and products, and the request for it. A visitor is sent to log in;
    /// an expired session is closed.
    /// </summary>
    [QueryProperty(nameof(PlanId), "PlanId")]
    public partial class CatalogoDetalleViewModel : ObservableObject
    {
        private readonly ICatalogoService _catalogoService;
        private readonly IImagenService _imagenService;
        private readonly ISolicitudesService _solicitudesService;
        private readonly UserSessionService _sessionService;
        private readonly IAlertService _alertService;
        private readonly string _urlBase;

        /// <summary>
        /// Shell sets this from the "PlanId" query value through QueryProperty, and its change
        /// handler starts the loading.
        /// </summary>
        [ObservableProperty] private string planId;
        [ObservableProperty] private PlanDto plan;
        [ObservableProperty] private ObservableCollection<ImagenDTO> imagenes = new();
        [ObservableProperty] private ObservableCollection<ProductoDTO> productos = new();
        [ObservableProperty] private bool isBusy;

        public CatalogoDetalleViewModel(ICatalogoService catalogoService, IImagenService imagenService, ISolicitudesService solicitudesService,
            UserSessionService sessionService, IAlertService alertService, IConfiguration configuration)
        {
            _catalogoService = catalogoService;
            _imagenService = imagenService;
            _solicitudesService = solicitudesService;
            _sessionService = sessionService;
            _alertService = alertService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;
        }

        /// <summary>
        /// This handler is async void with nothing awaiting it, so all its exceptions are caught
        /// inside.
        /// </summary>
        async partial void OnPlanIdChanged(string value)
        {
            // A null or empty id leaves the previous plan, images and products as they were.
            if (string.IsNullOrEmpty(value)) return;
            try
            {
                IsBusy = true;
                // The three reads run one after another. GetPlanByIdAsync can return null, which
                // leaves Plan null, and Solicitar then does nothing.
                Plan = await _catalogoService.GetPlanByIdAsync($"{_urlBase}/Planes/{value}");
                // A null image list becomes an empty collection.
                Imagenes = new ObservableCollection<ImagenDTO>(await _imagenService.GetImagenesAsync($"{_urlBase}/Imagenes/Plan/{value}") ?? new List<ImagenDTO>());
                var detalles = await _catalogoService.GetCatalogoDetalleAsync($"{_urlBase}/PlanesDetalles/Plan/{value}");
                // Flattens the products of every detail into one list; e.g. two details with 2 and
                // 3 products give 5, and a detail with a null product list adds none.
                Productos = new ObservableCollection<ProductoDTO>(detalles.SelectMany(d => d.ProductosPlanesDetalles ?? new List<ProductoDTO>()));
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error cargando el plan: {ex.Message}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task Solicitar()
        {
            // Also ignores taps while the plan is loading and before a plan has loaded.
            if (IsBusy || Plan == null) return;
            if (!_sessionService.IsUserLoggedIn)
            {
                await _alertService.ShowAlertAsync("Solicitar plan", "Ingresa con tu cuenta para solicitar este plan.");
                // The absolute "//" route replaces the navigation stack with the login page.
                await Shell.Current.GoToAsync("//LoginNewPage");
                return;
            }

            try
            {
                IsBusy = true;
                var usuario = _sessionService.CurrentUser;
                // Only the plan id and the user id go in the command, and the token is passed as a
                // separate argument.
                var command = new CreateSolicitudCommand
                {
                    SolicitudDto = new SolicitudDto { PlanId = Plan.PlanId, UsuarioId = usuario.UsuarioId }
                };
                // A false result is shown as a generic error.
                if (await _solicitudesService.CrearSolicitudAsync($"{_urlBase}/Solicitudes", command, usuario.Token))
                    await _alertService.ShowSuccessAsync($"Tu solicitud del plan {Plan.Titulo} fue enviada.");
                else
                    await _alertService.ShowErrorAsync("No se pudo enviar tu solicitud.");
            }
            catch (HttpRequestException ex) when (ex.Message.Contains("401"))
            {
                await _alertService.ShowAlertAsync("Sesión vencida", "Tu sesión venció. Ingresa de nuevo.");
                _sessionService.Logout();
                // The cast requires Shell.Current to be an AppShell.
                await ((AppShell)Shell.Current).ReiniciarApp();
            }
            catch (Exception)
            {
                await _alertService.ShowErrorAsync("No se pudo enviar tu solicitud.");
            }
            finally
            {
                // Runs after a logout too, so IsBusy is reset in every case.
                IsBusy = false;
            }
        }
    }
}
