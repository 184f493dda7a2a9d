/*
 * Loads the logged-in client's payment history from the API and shows it ordered by payment date,
 * newest first. The constructor starts the first load without waiting for it, and the Refrescar
 * command runs the same load again for pull-to-refresh. IsBusy is raised for the length of each
 * load.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Login;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The client's reported payments, newest first.
    /// </summary>
    public partial class HistorialViewModel : ObservableObject
    {
        private readonly IPagosService _pagosService;
        private readonly UserSessionService _sessionService;
        /// <summary>
        /// Read once from the ApiSettings section, and each request URL is built by appending a
        /// path to it.
        /// </summary>
        private readonly string _urlBase;

        [ObservableProperty] private ObservableCollection<PagoDto> pagos = new();
        [ObservableProperty] private bool isBusy;
        [ObservableProperty] private bool isRefreshing;

        public HistorialViewModel(IPagosService pagosService, UserSessionService sessionService, IConfiguration configuration)
        {
            _pagosService = pagosService;
            _sessionService = sessionService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;

            // The constructor does not await this call and returns before the list arrives, so
            // Pagos stays empty until the request completes.
            _ = CargarAsync();
        }

        [RelayCommand]
        private async Task Refrescar()
        {
            await CargarAsync();
            // Clears the pull-to-refresh spinner only after the load has returned.
            IsRefreshing = false;
        }

        private async Task CargarAsync()
        {
            // Without a session there is no user id for the URL, so nothing is requested and Pagos
            // keeps its previous contents.
            if (!_sessionService.IsUserLoggedIn) return;
            try
            {
                IsBusy = true;
                var historial = await _pagosService.GetPagosUsuarioAsync($"{_urlBase}/Pagos/Usuario/{_sessionService.CurrentUser.UsuarioId}");
                // Replacing the whole collection notifies the view once, through the generated
                // Pagos setter.
                Pagos = new ObservableCollection<PagoDto>(historial.Pagos.OrderByDescending(p => p.FechaPago));
            }
            finally
            {
                // Runs on failure too, so the busy indicator does not stay on after a failed
                // request.
                IsBusy = false;
            }
        }
    }
}
