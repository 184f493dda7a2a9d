using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Storage;
using PELRAFEN.AppConfiguration;
using System;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Login
{
    public class GoogleAuthService : IGoogleAuthService
    {
        private readonly IConfiguration _configuration;
        private readonly string _callbackScheme = "pelrafen";

        public GoogleAuthService(IConfiguration configuration)
        {
            _configuration = configuration;
        }
        public async Task<(string idToken, string email, string nombre, string fotoUrl)> AuthenticateAsync()
        {
            try
            {
                var appSettings = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>();
                string authUrl = $"{appSettings.UrlBase}/Login/GoogleLogin";

                var authResult = await WebAuthenticator.Default.AuthenticateAsync(
                    new Uri(authUrl),
                    new Uri(_callbackScheme + "://callback"));

                if (authResult == null)
                {
                    return (string.Empty, string.Empty, string.Empty, string.Empty);
                }

                // A property the callback did not include becomes an empty string, so a result can
                // come back with an email but no picture, for example.
                string token = authResult.Properties.TryGetValue("id_token", out var t) ? t : string.Empty;
                string email = authResult.Properties.TryGetValue("email", out var e) ? e : string.Empty;
                string name = authResult.Properties.TryGetValue("name", out var n) ? n : string.Empty;
                string picture = authResult.Properties.TryGetValue("picture", out var p) ? p : string.Empty;

                return (token, email, name, picture);
            }
            catch (TaskCanceledException)
            {
                // Usuario canceló
                return (string.Empty, string.Empty, string.Empty, string.Empty);
            }
            catch (Exception)
            {
                return (string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }

        public Task LogoutAsync()
        {
            // RemoveAll also deletes entries saved by other code, such as the "userId" that
            // LoginService stores.
            SecureStorage.Default.RemoveAll();
            return Task.CompletedTask;
        }
    }
}
