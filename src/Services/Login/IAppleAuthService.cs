/*
 * Declares Apple sign-in, which returns an identity token, an email and a name.
 */
using System.Threading.Tasks;

namespace PELRAFEN.Services.Login
{
    public interface IAppleAuthService
    {
        Task<(string IdToken, string Email, string Nombre)> AuthenticateAsync();
    }
}
