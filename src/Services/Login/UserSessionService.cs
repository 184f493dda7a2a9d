using Newtonsoft.Json;
using Microsoft.Maui.Storage;
using Plugin.Maui.Biometric;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Login
{
    /// <summary>
    /// Holds the logged-in user in memory and saves it across restarts: the token in SecureStorage,
    /// the full user as JSON in Preferences.
    /// </summary>
    public class UserSessionService
    {
        private readonly IBiometric _biometricService;

        private const string UserKey = "user_session_key";
        private const string BIO_USER_KEY = "biometric_user";
        private const string BIO_PASS_KEY = "biometric_pass";
        private const string BIO_ENABLED_KEY = "biometric_enabled";

        // Propiedad para acceso rápido en toda la app
        public LoginResponseDTO? CurrentUser { get; private set; }
        /// <summary>
        /// Logged in means only that CurrentUser is set. Whether the token is still valid is not
        /// checked.
        /// </summary>
        public bool IsUserLoggedIn => CurrentUser != null;

        // Variables temporales para no tener que consultar a cada rato una prop no permanente
        public int CuotasPagadasGlobal { get; set; }
        public int TotalCuotasGlobal { get; set; }

        // Helper para saber si tiene crédito activo globalmente
        public bool TieneCreditoActivo => TotalCuotasGlobal > 0;
        public UserSessionService(IBiometric biometricService)
        {
            _biometricService = biometricService;
        }
        /// <summary>
        /// Biometric unlock restores an earlier session. It needs a saved auth_token, working
        /// biometric hardware and a successful scan.
        /// </summary>
        public async Task<bool> IntentarLoginBiometricoAsync()
        {
            // Verificar si hay un token guardado (si no hay token, no puede loguearse)
            var token = await SecureStorage.GetAsync("auth_token");
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            // 2. Verificar si el dispositivo soporta biometría
            var status = await _biometricService.GetAuthenticationStatusAsync();
            // Any status other than Success counts as unavailable, so the user falls back to
            // another sign-in method.
            if (status != BiometricHwStatus.Success)
            {
                Console.WriteLine($"Biometría no disponible: {status}");
                return false;
            }

            // 3. Lanzar el lector biométrico
            var authRequest = new AuthenticationRequest
            {
                Title = "Acceder con Autenticación Biométrica",
                Subtitle = "Bienvenido de nuevo",
                Description = "Usa tu huella para acceder a la app",
                NegativeText = "Cancelar"
            };

            var authResult = await _biometricService.AuthenticateAsync(authRequest, CancellationToken.None);

            // After a successful scan, access is given only if LoadSessionAsync found the saved user.
            if (authResult.Status == BiometricResponseStatus.Success)
            {
                // Si pasa, cargamos los datos desde el almacenamiento y damos acceso
                await LoadSessionAsync();
                return IsUserLoggedIn;
            }

            return false;
        }
        /// <summary>
        /// CurrentUser is set before saving, so it is already usable even if a save below throws.
        /// </summary>
        public async Task SaveSessionAsync(LoginResponseDTO data)
        {
            CurrentUser = data;

            // 1. Guardar el Token JWT (Seguridad alta)
            await SecureStorage.SetAsync("auth_token", data.Token);

            // 2. Serializar el objeto completo y guardarlo en Preferences
            // Usamos System.Text.Json que es el estándar moderno y rápido
            var userJson = System.Text.Json.JsonSerializer.Serialize(data);

            Preferences.Set(UserKey, userJson);
        }

        /// <summary>
        /// Both the token and the user JSON must be present. If either is missing, CurrentUser
        /// keeps its previous value.
        /// </summary>
        public async Task LoadSessionAsync()
        {
            // 1. Verificar que exista el token en almacenamiento seguro
            var token = await SecureStorage.GetAsync("auth_token");

            // 2. Si no hay token o no hay datos de usuario, no cargamos nada
            if (string.IsNullOrEmpty(token)) return;

            if (Preferences.ContainsKey(UserKey))
            {
                var userJson = Preferences.Get(UserKey, string.Empty);
                // Must use System.Text.Json, the same serializer as SaveSessionAsync, so property
                // names match in both directions.
                var user = System.Text.Json.JsonSerializer.Deserialize<LoginResponseDTO>(userJson);

                // 3. Aseguramos que el token esté actualizado en el objeto
                user.Token = token;

                CurrentUser = user;
            }
        }

        /// <summary>
        /// Removes only the session keys. The biometric credentials stay stored, so biometric login
        /// still needs a fresh auth_token.
        /// </summary>
        public void Logout()
        {
            CurrentUser = null;
            SecureStorage.Remove("auth_token");
            Preferences.Remove(UserKey);
        }
        /// <summary>
        /// Refreshes only the profile fields copied below from the server. Token and the other
        /// fields stay unchanged.
        /// </summary>
        public async Task<bool> ActualizarDatosUsuarioAsync(string apiUrlBase)
        {
            try
            {
                if (CurrentUser == null) return false;

                // 2. Preparar la llamada al endpoint de Usuarios
                string endpoint = $"{apiUrlBase}/Usuarios/usu/{CurrentUser.UsuarioId}";

                // Uses its own short-lived HttpClient instead of the injected one, so the shared
                // default headers are left alone.
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", CurrentUser.Token);

                    var response = await client.GetAsync(endpoint);

                    if (response.IsSuccessStatusCode)
                    {
                        var resultString = await response.Content.ReadAsStringAsync();
                        var finalData = Newtonsoft.Json.JsonConvert.DeserializeObject<HttpResponse<LoginResponseDTO>>(resultString);

                        CurrentUser.Estatus_Documentos = finalData.Data.Estatus_Documentos;
                        CurrentUser.Nombres = finalData.Data.Nombres;
                        CurrentUser.Apellidos = finalData.Data.Apellidos;
                        CurrentUser.Correo_Electronico = finalData.Data.Correo_Electronico;
                        CurrentUser.Telefono = finalData.Data.Telefono;
                        CurrentUser.Direccion = finalData.Data.Direccion;
                        CurrentUser.Codigo = finalData.Data.Codigo;
                        
                        // 3. Guardar el usuario actualizado en persistencia local
                        // Saved as SaveSessionAsync does, so LoadSessionAsync reads it back.
                        var jsonUser = System.Text.Json.JsonSerializer.Serialize(CurrentUser);
                        Preferences.Set(UserKey, jsonUser);

                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Errors while saving are swallowed. A write that fails partway can leave the user saved
        /// without the password, or the reverse.
        /// </summary>
        public async Task GuardarCredencialesBiometricasAsync(string usuario, string password)
        {
            try
            {
                await SecureStorage.SetAsync(BIO_USER_KEY, usuario);
                await SecureStorage.SetAsync(BIO_PASS_KEY, password);
                await SecureStorage.SetAsync(BIO_ENABLED_KEY, "true");
            }
            catch (Exception) { }
        }
        public async Task<(string? Usuario, string? Password)> ObtenerCredencialesSiHabilitadoAsync()
        {
            var enabled = await SecureStorage.GetAsync(BIO_ENABLED_KEY);
            // Credentials are returned only when the flag is exactly "true". Otherwise both values
            // are null.
            if (enabled != "true") return (null, null);

            var u = await SecureStorage.GetAsync(BIO_USER_KEY);
            var p = await SecureStorage.GetAsync(BIO_PASS_KEY);

            return (u, p);
        }
    }
}
