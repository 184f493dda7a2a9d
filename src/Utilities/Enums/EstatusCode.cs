/*
 * Declares four single-letter values, numbered 0 to 3 in declaration order, so A is the default.
 */
namespace PELRAFEN.Utilities.Enums
{
    public enum EstatusCode
    {
        A,
        I,
        X,
        S
    }
}
