/*
 * Carries a token and new password, both defaulting to empty strings.
 */
namespace PELRAFEN.DTOs
{
    public class SetPasswordRequest
    {
        public string Token { get; set; } = string.Empty;
        public string NuevaContrasenia { get; set; } = string.Empty;
    }
}
