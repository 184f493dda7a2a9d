/*
 * Shows the signed-in client's profile fields, saves changes to the text fields, replaces the
 * profile photo and signs the client out. The fields start from UserSessionService.CurrentUser.
 * Each command reads that user again, so Guardar and CambiarFoto do nothing when no one is signed
 * in. Guardar and CambiarFoto share IsBusy so they cannot run twice at once, and each resets it in
 * a finally block. After a successful save the session is reloaded from the API. After a photo
 * change, the returned URL is written into the session user, which is then saved.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Usuario;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// Edits the client's data and photo, and logs out.
    /// </summary>
    public partial class ConfiguracionPerfilViewModel : ObservableObject
    {
        private readonly IUsuarioApiService _usuarioService;
        private readonly ILoginService _loginService;
        private readonly UserSessionService _sessionService;
        private readonly IAlertService _alertService;
        /// <summary>
        /// Read from the required ApiSettings section. GetRequiredSection throws when that section
        /// is absent, so this view model cannot be built without it. Every endpoint below is built
        /// on this value.
        /// </summary>
        private readonly string _urlBase;

        [ObservableProperty] private string nombres;
        [ObservableProperty] private string apellidos;
        [ObservableProperty] private string telefono;
        [ObservableProperty] private string direccion;
        [ObservableProperty] private string correo;
        [ObservableProperty] private string fotoPerfil;
        [ObservableProperty] private bool isBusy;

        public ConfiguracionPerfilViewModel(IUsuarioApiService usuarioService, ILoginService loginService, UserSessionService sessionService,
            IAlertService alertService, IConfiguration configuration)
        {
            _usuarioService = usuarioService;
            _loginService = loginService;
            _sessionService = sessionService;
            _alertService = alertService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;

            // The fields are copied once, when the view model is built. Later changes to the
            // session user reach them only where a command sets a field again, as CambiarFoto does
            // for FotoPerfil.
            var usuario = _sessionService.CurrentUser;
            if (usuario != null)
            {
                Nombres = usuario.Nombres;
                Apellidos = usuario.Apellidos;
                Telefono = usuario.Telefono;
                Direccion = usuario.Direccion;
                Correo = usuario.Correo_Electronico;
                FotoPerfil = usuario.Url_Foto_Perfil;
            }
        }

        [RelayCommand]
        private async Task Guardar()
        {
            var usuario = _sessionService.CurrentUser;
            if (IsBusy || usuario == null) return;
            try
            {
                IsBusy = true;
                // The user id goes both into the route and into the body. Correo is shown on
                // screen but is not part of this update.
                var respuesta = await _usuarioService.ActualizarPerfilAsync($"{_urlBase}/Usuarios/{usuario.UsuarioId}", new UpdateUsuarioCommandDto
                {
                    IdUsuario = usuario.UsuarioId,
                    Nombres = Nombres,
                    Apellidos = Apellidos,
                    Telefono = Telefono,
                    Direccion = Direccion
                });
                if (!respuesta.Action)
                {
                    await _alertService.ShowErrorAsync(respuesta.Message ?? "No se pudieron guardar tus datos.");
                    return;
                }
                // Reloads CurrentUser from the API so the session holds the saved values. This
                // runs only when the server reports Action as true.
                await _sessionService.ActualizarDatosUsuarioAsync(_urlBase);
                await _alertService.ShowSuccessAsync("Tus datos fueron actualizados.");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task CambiarFoto()
        {
            var usuario = _sessionService.CurrentUser;
            if (IsBusy || usuario == null) return;
            // The picker runs before IsBusy is set, so the busy state does not cover the time
            // spent choosing. A cancelled pick returns null and ends the command.
            var foto = await MediaPicker.Default.PickPhotoAsync();
            if (foto == null) return;
            try
            {
                IsBusy = true;
                var respuesta = await _usuarioService.ActualizarFotoAsync($"{_urlBase}/Usuarios/Foto", foto, usuario.UsuarioId);
                if (!respuesta.Action)
                {
                    await _alertService.ShowErrorAsync(respuesta.Message ?? "No se pudo cambiar la foto.");
                    return;
                }
                // Data is taken as the new photo URL. The session user is changed in place,
                // mirrored to FotoPerfil and then passed to SaveSessionAsync.
                usuario.Url_Foto_Perfil = respuesta.Data?.ToString();
                FotoPerfil = usuario.Url_Foto_Perfil;
                await _sessionService.SaveSessionAsync(usuario);
                await _alertService.ShowToastAsync("Foto actualizada");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task CerrarSesion()
        {
            var usuario = _sessionService.CurrentUser;
            if (usuario != null)
                await _loginService.LogoutAsync($"{_urlBase}/Login/Logout", usuario.UsuarioId);
            // Local sign-out runs even when there is no current user. It runs after the awaited
            // server call, so it is reached only if that call completes.
            _sessionService.Logout();
            // Casts Shell.Current to AppShell and awaits ReiniciarApp as the last step, after the
            // session has been cleared.
            await ((AppShell)Shell.Current).ReiniciarApp();
        }
    }
}
