/*
 * Drives the login screen's three ways in. The password path checks the LoginDTO's validation
 * attributes and sends the credentials with the push token. It then saves the session, keeps the
 * credentials for fingerprint login and switches the shell to the dashboard. The Google path signs
 * in with the Google account, then does the same without keeping credentials.
 * CargarCredencialesAsync is not called from this class; until it runs, the fingerprint option
 * stays off and the username is not pre-filled.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Storage;
using Plugin.Firebase.CloudMessaging;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Login;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// Log in with password, Google or fingerprint. A password login keeps the credentials for
    /// the fingerprint login of later starts.
    /// </summary>
    public partial class LoginNewViewModel : ObservableObject
    {
        private readonly ILoginService _loginService;
        private readonly IGoogleAuthService _googleAuthService;
        private readonly UserSessionService _sessionService;
        private readonly IAlertService _alertService;
        private readonly string _urlBase;

        [ObservableProperty] private LoginDTO login = new();
        [ObservableProperty] private bool isBusy;
        [ObservableProperty] private bool isBiometricoDisponible;

        public LoginNewViewModel(ILoginService loginService, IGoogleAuthService googleAuthService, UserSessionService sessionService,
            IAlertService alertService, IConfiguration configuration)
        {
            _loginService = loginService;
            _googleAuthService = googleAuthService;
            _sessionService = sessionService;
            _alertService = alertService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;
        }

        public async Task CargarCredencialesAsync()
        {
            // Only the username is used here, and the password part of the returned tuple is
            // discarded.
            var (usuario, _) = await _sessionService.ObtenerCredencialesSiHabilitadoAsync();
            // The fingerprint restores the saved session, which a logout removes.
            IsBiometricoDisponible = !string.IsNullOrEmpty(usuario) && !string.IsNullOrEmpty(await SecureStorage.GetAsync("auth_token"));
            // Only fills an empty field, so a username the user has already typed is not
            // overwritten.
            if (!string.IsNullOrEmpty(usuario) && string.IsNullOrEmpty(Login.Username))
                Login.Username = usuario;
        }

        [RelayCommand]
        private async Task IniciarSesion()
        {
            // Returns at once if a password or Google login is already running, since both share
            // IsBusy.
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // Fetched before validation, so the token is set on the object that is validated
                // and then sent.
                Login.DeviceToken = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();
                // ObservableValidator keeps ValidateAllProperties protected; the attributes it would
                // check are the same ones the generated properties carry.
                var errores = new List<ValidationResult>();
                // Passing true checks every attribute, not only Required. When several checks
                // fail, only the first error is shown.
                if (!Validator.TryValidateObject(Login, new ValidationContext(Login), errores, true))
                {
                    await _alertService.ShowAlertAsync("Ingresar", errores.First().ErrorMessage);
                    return;
                }

                var usuario = await _loginService.LoginAsync(Login.Username, Login.Password, Login.DeviceToken, $"{_urlBase}/Login");
                // Any null result is reported as wrong credentials, with no further detail.
                if (usuario == null)
                {
                    await _alertService.ShowErrorAsync("Correo o contraseña incorrectos.");
                    return;
                }

                await _sessionService.SaveSessionAsync(usuario);
                // Saved only after the server accepted these credentials, so the ones kept for
                // fingerprint login are ones that worked.
                await _sessionService.GuardarCredencialesBiometricasAsync(Login.Username, Login.Password);
                // The cast assumes the running shell is AppShell.
                await ((AppShell)Shell.Current).HideLandingPageAndNavigateToDashboard();
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task IniciarSesionGoogle()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                var (idToken, email, nombre, fotoUrl) = await _googleAuthService.AuthenticateAsync();
                // With no e-mail from the Google sign-in, the method returns without an alert, and
                // the finally block still clears IsBusy.
                if (string.IsNullOrEmpty(email)) return;

                var deviceToken = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();
                // The last argument is the referral code, which login leaves null and registration
                // fills in.
                var usuario = await _loginService.GoogleLoginAsync(email, nombre, fotoUrl, deviceToken, $"{_urlBase}/Login/GoogleLogin", null);
                if (usuario == null)
                {
                    await _alertService.ShowErrorAsync("No se pudo ingresar con Google.");
                    return;
                }

                await _sessionService.SaveSessionAsync(usuario);
                // Unlike the password path, no credentials are kept for fingerprint login here.
                await ((AppShell)Shell.Current).HideLandingPageAndNavigateToDashboard();
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task IniciarSesionBiometrica()
        {
            // Not guarded by IsBusy. The session service decides whether the fingerprint login
            // succeeded, and any failure falls through to the alert.
            if (await _sessionService.IntentarLoginBiometricoAsync())
            {
                await ((AppShell)Shell.Current).HideLandingPageAndNavigateToDashboard();
                return;
            }
            await _alertService.ShowErrorAsync("No se pudo verificar tu huella. Ingresa con tu contraseña.");
        }

        [RelayCommand]
        private Task IrARegistro() => Shell.Current.GoToAsync("RegisterPage");

        [RelayCommand]
        private Task IrARecuperarPassword() => Shell.Current.GoToAsync("RecuperarPasswordPage");
    }
}
