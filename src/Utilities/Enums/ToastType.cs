/*
 * Declares four values numbered 0 to 3, so Success is the default value.
 */
namespace PELRAFEN.Utilities.Enums
{
    public enum ToastType
    {
        Success,
        Error,
        Warning,
        Info
    }
}
