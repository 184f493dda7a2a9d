/*
 * Declares five single-letter values numbered 0 to 4; S, the first, is the default value.
 */
namespace PELRAFEN.Utilities.Enums
{
    public enum EstatusCodeDocumentos
    {
        S,
        P,
        E,
        A,
        R
    }
}
