/*
 * Calls the account endpoints of the API for password login, Google login, password recovery,
 * reset and change, logout, and setting a new password. Both login methods post JSON and unwrap
 * the HttpResponse envelope. They then save its CountRecord in Preferences as "CtasPgs", copy the
 * envelope Token onto the returned user and store the user id in SecureStorage. Recovery, reset
 * and change build their URL from the "ApiSettings" UrlBase, while login and logout take a full
 * URL from the caller. None of these methods sets an Authorization header.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Login
{
    public class LoginService : ILoginService
    {
        private readonly HttpClient _httpClient;
        private readonly IConfiguration _configuration;
        public LoginService(HttpClient httpClient, IConfiguration configuration)
        {
            _httpClient = httpClient;
            _configuration = configuration;
        }

        /// <summary>
        /// Returns null for a non-success status, an envelope without Data or any exception, so the
        /// result alone does not tell wrong credentials apart from a network error.
        /// </summary>
        public async Task<LoginResponseDTO?> LoginAsync(string username, string password, string deviceToken, string apiUrl)
        {
            LoginDTO loginDTO = new()
            {
                Username = username,
                Password = password,
                DeviceToken = deviceToken
            };
            var json = JsonConvert.SerializeObject(loginDTO);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            try
            {
                var response = await _httpClient.PostAsync(apiUrl, content);
                if (!response.IsSuccessStatusCode) return null;
                var responseContent = await response.Content.ReadAsStringAsync();
                var apiResponse = JsonConvert.DeserializeObject<HttpResponse<LoginResponseDTO>>(responseContent);
                if (apiResponse?.Data == null) return null;
                // save info preferences
                Preferences.Set("CtasPgs", apiResponse.CountRecord);

                var usuarioLogueado = apiResponse.Data;
                // The token comes in the envelope, not in Data. It replaces Data.Token only when
                // it is non-empty; otherwise the value Data already held is kept.
                if (!string.IsNullOrEmpty(apiResponse.Token))
                {
                    usuarioLogueado.Token = apiResponse.Token;
                }
                await SecureStorage.SetAsync("userId", usuarioLogueado.UsuarioId.ToString());
                return usuarioLogueado;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error en login: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Follows the same steps as LoginAsync but posts the Google profile and an optional
        /// referral code; a null CodigoReferido is serialized as a JSON null.
        /// </summary>
        public async Task<LoginResponseDTO?> GoogleLoginAsync(string email, string nombre, string fotoUrl, string deviceToken, string apiUrl, string? codigoReferido)
        {
            var googleLoginData = new
            {
                Email = email,
                Nombre = nombre,
                FotoUrl = fotoUrl,
                DeviceToken = deviceToken,
                CodigoReferido = codigoReferido
            };
            var json = JsonConvert.SerializeObject(googleLoginData);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            try
            {
                var response = await _httpClient.PostAsync(apiUrl, content);
                if (!response.IsSuccessStatusCode) return null;
                var responseContent = await response.Content.ReadAsStringAsync();
                var apiResponse = JsonConvert.DeserializeObject<HttpResponse<LoginResponseDTO>>(responseContent);
                if (apiResponse?.Data == null) return null;
                // save info preferences
                Preferences.Set("CtasPgs", apiResponse.CountRecord);

                var usuarioLogueado = apiResponse.Data;
                if (!string.IsNullOrEmpty(apiResponse.Token))
                {
                    usuarioLogueado.Token = apiResponse.Token;
                }
                await SecureStorage.SetAsync("userId", usuarioLogueado.UsuarioId.ToString());
                return usuarioLogueado;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error en GoogleLogin: " + ex.Message);
                return null;
            }
        }
        public async Task<bool> SolicitarRecuperacionAsync(string email)
        {
            try {
                var appSettings = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>();
                var url = $"{appSettings.UrlBase}/Usuarios/SolicitarReset";
                // Only the HTTP status counts and the body is ignored; any exception, including a
                // missing ApiSettings section, returns false.
                var response = await _httpClient.PostAsJsonAsync(url, new { Email = email });
                return response.IsSuccessStatusCode;
            }
            catch {
                return false;
            }
        }

        public Task<(bool exito, string mensaje)> RestablecerPasswordAsync(string email, string otp, string nuevaPassword)
        {
            return EnviarClaveAsync("/Usuarios/RestablecerPassword", new { Email = email, Otp = otp, NuevaPassword = nuevaPassword });
        }
        /// <summary>
        /// Like RestablecerPasswordAsync, Mensaje holds the raw response body on failure.
        /// </summary>
        public Task<(bool exito, string mensaje)> CambiarPasswordAsync(Guid idUsuario, string passwordActual, string nuevaPassword)
        {
            return EnviarClaveAsync("/Usuarios/CambiarPassword", new { IdUsuario = idUsuario, PasswordActual = passwordActual, NuevaPassword = nuevaPassword });
        }
        /// <summary>
        /// Used by the reset and change calls. Both pass a ruta that starts with "/", which is
        /// appended directly to UrlBase. On success the message is always "Éxito", and when an
        /// exception is thrown the message is that exception's text.
        /// </summary>
        private async Task<(bool exito, string mensaje)> EnviarClaveAsync(string ruta, object request)
        {
            try {
                var appSettings = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>();
                var url = $"{appSettings.UrlBase}{ruta}";
                var response = await _httpClient.PostAsJsonAsync(url, request);

                if (response.IsSuccessStatusCode) {
                    return (true, "Éxito");
                }
                else {
                    var errorDetail = await response.Content.ReadAsStringAsync();
                    return (false, errorDetail);
                }
            }
            catch (Exception ex) {
                return (false, ex.Message);
            }
        }
        /// <summary>
        /// Posts only the user id to the caller's URL; no local session data is changed here.
        /// </summary>
        public async Task<bool> LogoutAsync(string url, Guid idUsuario)
        {
            try
            {
                var request = new { IdUsuario = idUsuario };
                var response = await _httpClient.PostAsJsonAsync(url, request);
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public async Task<HttpResponse<bool>> SetNewPasswordAsync(string token, string nuevaContrasenia)
        {
            try
            {
                var request = new SetPasswordRequest
                {
                    Token = token,
                    NuevaContrasenia = nuevaContrasenia
                };

                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                var appSettings = _configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>();
                // The body is parsed whatever the status code, so an error response that still
                // carries the envelope is passed on with its own Action and Message.
                var response = await _httpClient.PostAsync($"{appSettings.UrlBase}/auth/set-password", content);

                var responseContent = await response.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<HttpResponse<bool>>(responseContent);

                // An empty body or a literal "null" deserializes to null, and this replaces it
                // with a failed result, so callers always receive a non-null HttpResponse.
                if (result == null)
                {
                    result = new HttpResponse<bool>
                    {
                        Action = false,
                        Message = "Error al deserializar la respuesta del servidor."
                    };
                }

                return result;
            }
            catch (Exception ex)
            {
                // Exceptions, including invalid JSON in the body, become a failed result whose
                // Message starts with "Error de conexión".
                return new HttpResponse<bool>
                {
                    Action = false,
                    Message = $"Error de conexión: {ex.Message}"
                };
            }
        }
    }
}
