/*
 * Declares listing requests into an observable collection, and creating a request from a command
 * posted to a URL with an explicitly passed token.
 */
using PELRAFEN.DTOs;
using System.Collections.ObjectModel;
using System.Text.Json;

namespace PELRAFEN.Services.Solicitudes
{
    public interface ISolicitudesService
    {
        Task<ObservableCollection<SolicitudDto>> GetSolicitudAsync(string apiUrl);

        Task<bool> CrearSolicitudAsync(string url, CreateSolicitudCommand command, string token);
    }
}
