/*
 * Changes the logged-in user's password. Each edit of the new or the confirmation field checks
 * three rules again: at least 8 characters, at least one digit, and both fields equal. The command
 * checks the same rules plus a non-empty current password, then calls the login service. It shows
 * the service's message on failure and goes back on success. IsBusy keeps a second submit from
 * starting while the call runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Login;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// Changes the known password. The three rule labels turn green as the typed text meets them.
    /// </summary>
    public partial class CambiarPasswordViewModel : ObservableObject
    {
        private static readonly Color ColorCumple = Color.FromArgb("#4CAF50");
        private static readonly Color ColorPendiente = Colors.Gray;

        private readonly ILoginService _loginService;
        private readonly UserSessionService _sessionService;
        private readonly IAlertService _alertService;

        [ObservableProperty] private string passwordActual;
        [ObservableProperty] private string nuevaPassword;
        [ObservableProperty] private string confirmarPassword;
        [ObservableProperty] private bool isPasswordObscured = true;
        [ObservableProperty] private Color minCharsColor = ColorPendiente;
        [ObservableProperty] private Color hasNumberColor = ColorPendiente;
        [ObservableProperty] private Color passwordsMatchColor = ColorPendiente;
        [ObservableProperty] private bool isBusy;

        public CambiarPasswordViewModel(ILoginService loginService, UserSessionService sessionService, IAlertService alertService)
        {
            _loginService = loginService;
            _sessionService = sessionService;
            _alertService = alertService;
        }

        /// <summary>
        /// Null counts as empty, so a cleared field has length 0 and fails the rule.
        /// </summary>
        private bool TieneMinimo => (NuevaPassword ?? string.Empty).Length >= 8;
        /// <summary>
        /// char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
        /// </summary>
        private bool TieneNumero => (NuevaPassword ?? string.Empty).Any(char.IsDigit);
        /// <summary>
        /// Two empty fields don't count as matching, so this label stays gray until something is
        /// typed; e.g. "moto2024" in both fields matches.
        /// </summary>
        private bool Coinciden => !string.IsNullOrEmpty(NuevaPassword) && NuevaPassword == ConfirmarPassword;

        /// <summary>
        /// These are the hooks generated for the two properties; both call ActualizarReglas because
        /// the match rule depends on each field.
        /// </summary>
        partial void OnNuevaPasswordChanged(string value) => ActualizarReglas();
        partial void OnConfirmarPasswordChanged(string value) => ActualizarReglas();

        private void ActualizarReglas()
        {
            MinCharsColor = TieneMinimo ? ColorCumple : ColorPendiente;
            HasNumberColor = TieneNumero ? ColorCumple : ColorPendiente;
            PasswordsMatchColor = Coinciden ? ColorCumple : ColorPendiente;
        }

        [RelayCommand]
        private void TogglePasswordVisibility() => IsPasswordObscured = !IsPasswordObscured;

        [RelayCommand]
        private Task Volver() => Shell.Current.GoToAsync("..");

        [RelayCommand]
        private async Task CambiarPassword()
        {
            // With no session, the command does nothing and shows no message.
            if (IsBusy || !_sessionService.IsUserLoggedIn) return;
            // e.g. a current password plus "moto1234" in both fields passes, while "motocicleta"
            // fails the digit rule.
            if (string.IsNullOrEmpty(PasswordActual) || !TieneMinimo || !TieneNumero || !Coinciden)
            {
                await _alertService.ShowAlertAsync("Cambiar contraseña", "Escribe tu contraseña actual y una nueva que cumpla las tres reglas.");
                return;
            }
            try
            {
                IsBusy = true;
                // The service returns a success flag and a message, and the message is shown as it
                // is when the change fails.
                var (exito, mensaje) = await _loginService.CambiarPasswordAsync(_sessionService.CurrentUser.UsuarioId, PasswordActual, NuevaPassword);
                if (!exito)
                {
                    await _alertService.ShowErrorAsync(mensaje);
                    return;
                }
                await _alertService.ShowSuccessAsync("Tu contraseña fue actualizada.");
                // Goes back only after the success alert has been dismissed.
                await Shell.Current.GoToAsync("..");
            }
            finally
            {
                // Resetting in finally unlocks the command even when the service or the navigation
                // throws; the exception itself isn't caught here.
                IsBusy = false;
            }
        }
    }
}
