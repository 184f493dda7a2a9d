/*
 * Carries the identifier of a notification to mark as read.
 */
using System;

namespace PELRAFEN.DTOs
{
    public class MarcarNotificacionLeidaCommand
    {
        public Guid NotificacionId { get; set; }
    }
}
