/*
 * Declares account authentication and password flows. Password sign-in and Google sign-in both
 * yield a login response. Recovery is requested by email and completed with a one-time code and a
 * new password. A known password is changed by user id, and logout takes a URL and a user id.
 */
using PELRAFEN.DTOs;
using System;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Login
{
    public interface ILoginService
    {
        Task<LoginResponseDTO> LoginAsync(string username, string password, string deviceToken, string apiUrl);
        /// <summary>
        /// Unlike password login, this receives profile fields and a referral code instead of a
        /// password.
        /// </summary>
        Task<LoginResponseDTO> GoogleLoginAsync(string email, string nombre, string fotoUrl, string deviceToken, string apiUrl, string codigoReferido);
        Task<bool> SolicitarRecuperacionAsync(string email);
        Task<(bool exito, string mensaje)> RestablecerPasswordAsync(string email, string otp, string nuevaPassword);
        Task<bool> LogoutAsync(string url, Guid idUsuario);
        /// <summary>
        /// Changes a known password; the message explains a failure.
        /// </summary>
        Task<(bool exito, string mensaje)> CambiarPasswordAsync(Guid idUsuario, string passwordActual, string nuevaPassword);
        /// <summary>
        /// Keyed by a token rather than an email and code, and it returns the project's
        /// HttpResponse wrapper rather than a tuple.
        /// </summary>
        Task<PELRAFEN.HttpResponse.HttpResponse<bool>> SetNewPasswordAsync(string token, string nuevaContrasenia);

    }
}
