/*
 * Handles registration by form or by Google. The form path builds the RegisterDTO from separate
 * form pieces and sends it with the push token, then shows the success message and returns to the
 * login page. The Google path saves the session and goes straight to the dashboard. A referral
 * code stored in Preferences under CodigoReferidoPendiente is loaded into CodigoReferido at
 * construction and shown instead of manual entry. It is removed after either kind of successful
 * registration. Selection popups set the ID type, the phone operator and the terms acceptance.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using Plugin.Firebase.CloudMessaging;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Register;
using PELRAFEN.Views;
using PELRAFEN.Views.Popups;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// Registration by form or by Google. A referral code left by an invitation link is applied
    /// instead of the manual entry.
    /// </summary>
    public partial class RegisterViewModel : ObservableObject
    {
        /// <summary>
        /// Read at construction and removed after a successful registration of either kind.
        /// </summary>
        private const string CodigoPendienteKey = "CodigoReferidoPendiente";

        private readonly IRegisterService _registerService;
        private readonly ILoginService _loginService;
        private readonly IGoogleAuthService _googleAuthService;
        private readonly UserSessionService _sessionService;
        private readonly IAlertService _alertService;
        private readonly string _urlBase;

        [ObservableProperty] private RegisterDTO registro = new();
        /// <summary>
        /// Preselected, so the form can be sent without opening the popups.
        /// </summary>
        [ObservableProperty] private string selectedTipoCedula = "V";
        [ObservableProperty] private string cedulaSinPrefijo;
        [ObservableProperty] private string selectedOperadora = "0414";
        [ObservableProperty] private string telefonoSinPrefijo;
        [ObservableProperty] private string codigoReferido;
        /// <summary>
        /// Manual entry starts visible. The constructor swaps both flags when a pending code
        /// exists.
        /// </summary>
        [ObservableProperty] private bool isCodigoManualVisible = true;
        [ObservableProperty] private bool isCodigoAplicadoVisible;
        [ObservableProperty] private bool aceptaTerminos;
        [ObservableProperty] private bool isBusy;

        public RegisterViewModel(IRegisterService registerService, ILoginService loginService, IGoogleAuthService googleAuthService,
            UserSessionService sessionService, IAlertService alertService, IConfiguration configuration)
        {
            _registerService = registerService;
            _loginService = loginService;
            _googleAuthService = googleAuthService;
            _sessionService = sessionService;
            _alertService = alertService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;

            // When the key is absent, the default is returned and manual entry stays as it is.
            var pendiente = Preferences.Get(CodigoPendienteKey, string.Empty);
            if (!string.IsNullOrEmpty(pendiente))
            {
                CodigoReferido = pendiente;
                IsCodigoAplicadoVisible = true;
                IsCodigoManualVisible = false;
            }
        }

        [RelayCommand]
        private async Task SeleccionarTipoCedula()
        {
            var popup = new SelectorSimplePopup(new List<string> { "V", "E" }, "Tipo de cédula");
            // Applied only when the popup returns a string, so closing it without a choice keeps
            // the current value.
            if (await Shell.Current.CurrentPage.ShowPopupAsync(popup) is string tipo)
                SelectedTipoCedula = tipo;
        }

        [RelayCommand]
        private async Task SeleccionarOperadora()
        {
            var popup = new SelectorSimplePopup(new List<string> { "0412", "0414", "0416", "0424", "0426" }, "Operadora");
            if (await Shell.Current.CurrentPage.ShowPopupAsync(popup) is string operadora)
                SelectedOperadora = operadora;
        }

        [RelayCommand]
        private async Task VerTerminos()
        {
            var popup = new MensajePopup("Términos y condiciones",
                "Al registrarte aceptas que PELRAFEN use tus datos para evaluar y gestionar tu financiamiento.",
                "Acepto", "Cancelar");
            // Any bool result replaces AceptaTerminos, so a false result withdraws an earlier
            // acceptance. A non-bool result leaves it as it is.
            if (await Shell.Current.CurrentPage.ShowPopupAsync(popup) is bool acepta)
                AceptaTerminos = acepta;
        }

        [RelayCommand]
        private async Task RegisterMethod()
        {
            if (IsBusy) return;

            // The DTO is filled from the form pieces on every attempt, before validation.
            Registro.Nacionalidad = SelectedTipoCedula;
            Registro.Codigo = CedulaSinPrefijo;
            // The operator and the number are joined with no separator, so 0414 and 1234567 give
            // 04141234567. A blank number sends null and drops the operator.
            Registro.Telefono = string.IsNullOrWhiteSpace(TelefonoSinPrefijo) ? null : SelectedOperadora + TelefonoSinPrefijo;
            Registro.Codigo_Referido = CodigoReferido;
            Registro.AceptaTerminos = AceptaTerminos;

            // IsValid is defined on RegisterDTO, and the alert text lists what it expects.
            if (!Registro.IsValid)
            {
                await _alertService.ShowAlertAsync("Registro", "Completa nombres, apellidos, una cédula de al menos 7 caracteres, un correo válido y el teléfono.");
                return;
            }

            try
            {
                IsBusy = true;
                // Fetched only after validation passes, so an invalid form makes no Firebase call.
                Registro.TokenFCM = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();
                var registrado = await _registerService.RegisterAsync(Registro, $"{_urlBase}/Usuarios/Register");
                if (!registrado)
                {
                    await _alertService.ShowErrorAsync("No se pudo completar el registro. Verifica que el correo o la cédula no estén registrados.");
                    return;
                }

                // Removed only after the server accepts the registration, so a failed attempt
                // keeps the pending code for the next try.
                Preferences.Remove(CodigoPendienteKey);
                await _alertService.ShowAlertAsync("Registro exitoso", $"Te enviamos a {Registro.Correo_Electronico} un enlace para crear tu contraseña.");
                await Shell.Current.GoToAsync("//LoginNewPage");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task RegisterGoogle()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                var (idToken, email, nombre, fotoUrl) = await _googleAuthService.AuthenticateAsync();
                if (string.IsNullOrEmpty(email)) return;

                var deviceToken = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();
                // Passes CodigoReferido where the login screen passes null.
                var usuario = await _loginService.GoogleLoginAsync(email, nombre, fotoUrl, deviceToken, $"{_urlBase}/Login/GoogleLogin", CodigoReferido);
                if (usuario == null)
                {
                    await _alertService.ShowErrorAsync("No se pudo ingresar con Google.");
                    return;
                }

                // Cleared only once the server returned a user.
                Preferences.Remove(CodigoPendienteKey);
                await _sessionService.SaveSessionAsync(usuario);
                await ((AppShell)Shell.Current).HideLandingPageAndNavigateToDashboard();
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private Task GoToLogin() => Shell.Current.GoToAsync("//LoginNewPage");
    }
}
