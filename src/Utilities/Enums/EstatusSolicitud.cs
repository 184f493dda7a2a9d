/*
 * Declares five values, NUEVA (0, the default) through RECHAZADA (4), in declaration order.
 */
namespace PELRAFEN.Utilities.Enums
{
    public enum EstatusSolicitud
    {
        NUEVA,
        PENDIENTE,
        EN_REVISION,
        APROBADA,
        RECHAZADA
    }
}
