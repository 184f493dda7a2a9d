/*
 * Takes the token passed in the navigation query and lets the user set a first password. The token
 * and the new password are sent together to SetNewPasswordAsync. The server's message is shown
 * whatever the result, and only a successful response moves on to the login page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Login;

namespace PELRAFEN.ViewModels
{
    /// <summary>
    /// Sets the first password with the token of the e-mailed link.
    /// </summary>
    [QueryProperty(nameof(Token), "Token")]
    public partial class CrearContraseniaViewModel : ObservableObject
    {
        private readonly ILoginService _loginService;
        private readonly IAlertService _alertService;

        [ObservableProperty] private string token;
        [ObservableProperty] private string nuevaContrasenia;
        [ObservableProperty] private string confirmarContrasenia;
        [ObservableProperty] private bool isBusy;

        public CrearContraseniaViewModel(ILoginService loginService, IAlertService alertService)
        {
            _loginService = loginService;
            _alertService = alertService;
        }

        [RelayCommand]
        private async Task Guardar()
        {
            if (IsBusy) return;
            // An empty password and a mismatched confirmation get the same message, and nothing is
            // sent in either case.
            if (string.IsNullOrEmpty(NuevaContrasenia) || NuevaContrasenia != ConfirmarContrasenia)
            {
                await _alertService.ShowAlertAsync("Crear contraseña", "Las contraseñas no coinciden.");
                return;
            }
            try
            {
                IsBusy = true;
                var respuesta = await _loginService.SetNewPasswordAsync(Token, NuevaContrasenia);
                await _alertService.ShowAlertAsync("Crear contraseña", respuesta.Message);
                // The absolute route "//LoginNewPage" replaces the navigation stack, so going back
                // does not return to this form.
                if (respuesta.Action)
                    await Shell.Current.GoToAsync("//LoginNewPage");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
