/*
 * Declares five values, SUBIDO (0, the default) through RECHAZADO (4), in declaration order.
 */
namespace PELRAFEN.Utilities.Enums
{
    public enum EstatusDocumentos
    {
        SUBIDO,
        PENDIENTE,
        EN_REVISION,
        APROBADO,
        RECHAZADO
    }
}
