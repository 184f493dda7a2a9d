using System.Threading.Tasks;

namespace PELRAFEN.Services.Login
{
    /// <summary>
    /// Google sign-in and sign-out.
    /// </summary>
    public interface IGoogleAuthService
    {
        /// <summary>
        /// Realiza el flujo de autenticación con Google.
        /// Devuelve una tupla con el id_token, el correo electrónico, el nombre completo y la URL de la foto de perfil.
        /// </summary>
        Task<(string idToken, string email, string nombre, string fotoUrl)> AuthenticateAsync();

        /// <summary>
        /// Cierra la sesión de Google.
        /// </summary>
        Task LogoutAsync();
    }
}
