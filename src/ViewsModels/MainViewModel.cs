/*
 * Holds the main screen's selected tab and the bell's unread count. The count is fetched once at
 * construction. It is fetched again whenever an ActualizarCampanaMessage is sent through the
 * default WeakReferenceMessenger, for example after a notification is marked read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PELRAFEN.Messages;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Notificaciones;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The client's main screen: the active tab and the bell's unread count, counted again on
    /// every ActualizarCampanaMessage.
    /// </summary>
    public partial class MainViewModel : ObservableObject
    {
        private readonly INotificacionesService _notificacionesService;
        private readonly UserSessionService _sessionService;

        [ObservableProperty] private int tabActiva;
        [ObservableProperty] private int notificacionesSinLeer;

        public MainViewModel(INotificacionesService notificacionesService, UserSessionService sessionService)
        {
            _notificacionesService = notificacionesService;
            _sessionService = sessionService;

            // The weak registration does not keep this view model alive. The handler ignores the
            // message's content, recounts, and does not await the request.
            WeakReferenceMessenger.Default.Register<ActualizarCampanaMessage>(this, (r, m) => _ = ActualizarCampanaAsync());
            _ = ActualizarCampanaAsync();
        }

        private async Task ActualizarCampanaAsync()
        {
            // With no session the count keeps its last value.
            if (!_sessionService.IsUserLoggedIn) return;
            NotificacionesSinLeer = await _notificacionesService.GetSinLeerCountAsync(_sessionService.CurrentUser.UsuarioId.ToString());
        }

        [RelayCommand]
        private void CambiarTab(int indice) => TabActiva = indice;

        [RelayCommand]
        private Task AbrirNotificaciones() => Shell.Current.GoToAsync("NotificacionesPage");
    }
}
