/*
 * Wraps a single SolicitudDto as the payload of a create request.
 */
namespace PELRAFEN.DTOs
{
    public class CreateSolicitudCommand
    {
        public SolicitudDto SolicitudDto { get; set; }
    }

}
