/*
 * Declares notification reads for a user id passed as a string, an unread count, and marking one
 * notification as read by its Guid.
 */
using PELRAFEN.DTOs;
using System.Net.Http.Json;

namespace PELRAFEN.Services.Notificaciones
{
    public interface INotificacionesService
    {
        Task<List<NotificacionResponse>> GetNotificacionesByUsuarioIdAsync(string usuarioId);
        Task<int> GetSinLeerCountAsync(string usuarioId);
        Task<bool> MarcarComoLeidaAsync(Guid notificacionId);
    }
}
