/*
 * Lists four record states with fixed numeric values 0 to 3, so reordering the members does not
 * change them.
 */
namespace PELRAFEN.Utilities.Enums
{
    public enum Estatus
    {
        ACTIVO = 0,
        INACTIVO = 1,
        PROTEGIDO = 2,
        SINCRONIZAR = 3
    }
}
