/*
 * Shows the logged-in client's notifications and marks one as read when it is tapped. After the
 * server confirms, the whole list is fetched again, so read states come from the server. An
 * ActualizarCampanaMessage then tells any listener, such as the main screen's bell, to recount.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PELRAFEN.DTOs;
using PELRAFEN.Messages;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Notificaciones;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The client's notifications; a tap marks one read and tells the bell.
    /// </summary>
    public partial class NotificacionesViewModel : ObservableObject
    {
        private readonly INotificacionesService _notificacionesService;
        private readonly UserSessionService _sessionService;

        [ObservableProperty] private ObservableCollection<NotificacionResponse> notificaciones = new();
        [ObservableProperty] private bool isBusy;

        public NotificacionesViewModel(INotificacionesService notificacionesService, UserSessionService sessionService)
        {
            _notificacionesService = notificacionesService;
            _sessionService = sessionService;
            _ = CargarAsync();
        }

        private async Task CargarAsync()
        {
            // Without a session the list is not loaded and stays as it was.
            if (!_sessionService.IsUserLoggedIn) return;
            try
            {
                IsBusy = true;
                Notificaciones = new ObservableCollection<NotificacionResponse>(
                    await _notificacionesService.GetNotificacionesByUsuarioIdAsync(_sessionService.CurrentUser.UsuarioId.ToString()));
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task MarcarLeida(NotificacionResponse notificacion)
        {
            // Items that are already read are ignored, so tapping them sends no request.
            if (notificacion == null || notificacion.EsLeida) return;
            // When the call returns false, nothing is reloaded and no message is sent.
            if (await _notificacionesService.MarcarComoLeidaAsync(notificacion.NotificacionId))
            {
                await CargarAsync();
                // Sent after the reload, so the bell is recounted once the server holds the new
                // read state.
                WeakReferenceMessenger.Default.Send(new ActualizarCampanaMessage());
            }
        }
    }
}
