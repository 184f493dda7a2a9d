/*
 * Describes one notification for display. Text fields default to empty, but Estatus has no default
 * and can be null.
 */
using System;

namespace PELRAFEN.DTOs
{
    public class NotificacionResponse
    {
        public Guid NotificacionId { get; set; }
        public string Titulo { get; set; } = string.Empty;
        public string Mensaje { get; set; } = string.Empty;
        public string FechaStr { get; set; } = string.Empty;
        public bool EsLeida { get; set; } = false;
        public string Estatus { get; set; }
    }
}
