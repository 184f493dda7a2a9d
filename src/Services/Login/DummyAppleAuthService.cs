/*
 * Stands in for Apple sign-in and completes at once with an empty token, email and name.
 */
using System.Threading.Tasks;

namespace PELRAFEN.Services.Login
{
    public class DummyAppleAuthService : IAppleAuthService
    {
        public Task<(string IdToken, string Email, string Nombre)> AuthenticateAsync()
        {
            return Task.FromResult((string.Empty, string.Empty, string.Empty));
        }

    }
}
