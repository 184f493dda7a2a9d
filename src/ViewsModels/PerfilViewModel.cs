/*
 * Mirrors the session user's photo, name and e-mail for the profile tab. It subscribes to that
 * user object's PropertyChanged in the constructor and copies all three values again on any
 * change. Edits made elsewhere to the same object therefore appear here.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PELRAFEN.Services.Login;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The profile tab. It follows the session's user, so an edit saved elsewhere shows here.
    /// </summary>
    public partial class PerfilViewModel : ObservableObject
    {
        private readonly UserSessionService _sessionService;

        [ObservableProperty] private string fotoPerfil;
        [ObservableProperty] private string nombreCompleto;
        [ObservableProperty] private string email;
        [ObservableProperty] private bool notificacionesActivas;

        public PerfilViewModel(UserSessionService sessionService)
        {
            _sessionService = sessionService;
            // Only the user object present at construction is followed. With no user at that
            // point, there is no subscription and the fields stay empty.
            if (_sessionService.CurrentUser != null)
                _sessionService.CurrentUser.PropertyChanged += OnUsuarioChanged;
            Cargar();
        }

        /// <summary>
        /// Any property change, whatever its name, copies all three fields again.
        /// </summary>
        private void OnUsuarioChanged(object sender, PropertyChangedEventArgs e) => Cargar();

        private void Cargar()
        {
            var usuario = _sessionService.CurrentUser;
            // Returns without clearing the fields, so they keep their last values.
            if (usuario == null) return;
            FotoPerfil = usuario.Url_Foto_Perfil;
            NombreCompleto = usuario.NombreCompleto;
            Email = usuario.Correo_Electronico;
        }

        [RelayCommand]
        private Task IrAReferidos() => Shell.Current.GoToAsync("ReferidosPage");

        [RelayCommand]
        private Task IrAConfiguracion() => Shell.Current.GoToAsync("ConfiguracionPerfilPage");

        [RelayCommand]
        private Task IrARecuperarPassword() => Shell.Current.GoToAsync("CambiarPasswordPage");
    }
}
