/*
 * Declares three values numbered 0 to 2, with CEDULA_IDENTIDAD as the default.
 */
namespace PELRAFEN.Utilities.Enums
{
    public enum Tipo_Documento
    {
        CEDULA_IDENTIDAD,
        COMPROBANTE_DOMICILIO,
        COMPROBANTE_INGRESOS
    }
}
