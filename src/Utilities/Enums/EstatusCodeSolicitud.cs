/*
 * Declares five single-letter values numbered 0 to 4; N, the first, is the default value.
 */
namespace PELRAFEN.Utilities.Enums
{
    public enum EstatusCodeSolicitud
    {
        N,
        P,
        E,
        A,
        R
    }
}
