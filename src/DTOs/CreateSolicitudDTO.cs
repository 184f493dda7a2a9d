/*
 * Pairs a solicitud identifier with the plan it belongs to.
 */
using System;

namespace PELRAFEN.DTOs
{
    public class CreateSolicitudDTO
    {
        public Guid SolicitudId { get; set; }

        public Guid PlanId { get; set; }
    }

}
