/*
 * Runs password recovery in two steps on one screen. EnviarCodigo asks the server to e-mail a code
 * and sets CodigoEnviado, which the view can use to reveal the next fields. Restablecer sends the
 * e-mail, the code and the new password, and on success returns to the login page. Both steps
 * share IsBusy, so they cannot overlap.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Login;

namespace PELRAFEN.ViewModels
{
    /// <summary>
    /// Password recovery: the e-mailed code, then the new password.
    /// </summary>
    public partial class RecuperarPasswordViewModel : ObservableObject
    {
        private readonly ILoginService _loginService;
        private readonly IAlertService _alertService;

        [ObservableProperty] private string email;
        [ObservableProperty] private string codigo;
        [ObservableProperty] private string nuevaPassword;
        [ObservableProperty] private bool codigoEnviado;
        [ObservableProperty] private bool isBusy;

        public RecuperarPasswordViewModel(ILoginService loginService, IAlertService alertService)
        {
            _loginService = loginService;
            _alertService = alertService;
        }

        [RelayCommand]
        private async Task EnviarCodigo()
        {
            if (IsBusy) return;
            // Checked before IsBusy is set, so an empty e-mail only shows the alert.
            if (string.IsNullOrWhiteSpace(Email))
            {
                await _alertService.ShowAlertAsync("Recuperar contraseña", "Ingresa tu correo electrónico.");
                return;
            }
            try
            {
                IsBusy = true;
                // The e-mail is trimmed before sending. A false result shows a retry message and
                // leaves CodigoEnviado as it was.
                if (!await _loginService.SolicitarRecuperacionAsync(Email.Trim()))
                {
                    await _alertService.ShowErrorAsync("No se pudo enviar el código. Intenta de nuevo.");
                    return;
                }
                CodigoEnviado = true;
                // The wording does not reveal whether the address exists, and it is the same for
                // every e-mail the server accepted.
                await _alertService.ShowAlertAsync("Recuperar contraseña", "Si el correo está registrado, te enviamos un código de 6 dígitos.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task Restablecer()
        {
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                // There are no local checks here: blank fields are passed on as they are, and on
                // failure the service's own message is shown.
                var (exito, mensaje) = await _loginService.RestablecerPasswordAsync(Email?.Trim(), Codigo?.Trim(), NuevaPassword);
                if (!exito)
                {
                    await _alertService.ShowErrorAsync(mensaje);
                    return;
                }
                await _alertService.ShowSuccessAsync("Tu contraseña fue actualizada. Ya puedes ingresar.");
                // An absolute route, so the recovery page does not stay on the navigation stack.
                await Shell.Current.GoToAsync("//LoginNewPage");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
