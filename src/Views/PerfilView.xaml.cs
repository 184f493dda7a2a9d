namespace PELRAFEN.Views;
using Microsoft.Maui.ApplicationModel;

public partial class PerfilView : ContentView
{
    public PerfilView()
    {
        InitializeComponent();
        VerificarEstadoNotificaciones();
        CargarDatosDelPicker();

        // Runs after the two setup calls, so the switch state and picker index set above are
        // already applied before the view model becomes the binding context; the XAML binds
        // IsToggled to NotificacionesActivas, which can then overwrite the permission-based value.
        if (IPlatformApplication.Current?.Services != null)
        {
            // ESTA ES LA LÍNEA CLAVE: Forzamos a que busque el PerfilViewModel
            var viewModel = IPlatformApplication.Current.Services.GetService<PELRAFEN.ViewsModels.PerfilViewModel>();
            this.BindingContext = viewModel;
        }
    }
    private void CargarDatosDelPicker()
    {
        if (ThemePicker != null)
        {
            ThemePicker.ItemsSource = new List<string>
            {
                "Predeterminado del Sistema", // Índice 0
                "Modo Claro",                 // Índice 1
                "Modo Oscuro"                 // Índice 2
            };

            // Stored values outside 0–2 are ignored and the picker is left with no selection.
            int temaActual = Preferences.Get("AppTheme", 0);
            // Setting SelectedIndex raises SelectedIndexChanged, so the saved theme is applied
            // again through OnThemeChanged at construction.
            if (temaActual >= 0 && temaActual < ThemePicker.ItemsSource.Count)
            {
                ThemePicker.SelectedIndex = temaActual;
            }
        }
    }
    private void OnThemeChanged(object sender, EventArgs e)
    {
        var picker = sender as Picker;
        // SelectedIndex is -1 when nothing is selected; that value is never passed to AplicarTema.
        if (picker != null && picker.SelectedIndex != -1)
        {
            App.AplicarTema(picker.SelectedIndex);
        }
    }

    private async void VerificarEstadoNotificaciones()
    {
        // Obtenemos el permiso de notificaciones
        var status = await Permissions.CheckStatusAsync<Permissions.PostNotifications>();

        // Nos suscribimos / desuscribimos para evitar que dispare eventos accidentales
        SwitchNotificaciones.Toggled -= AlCambiarSwitchNotificaciones;

        // The handler is detached around this assignment so setting the initial state does not run
        // the permission request flow.
        SwitchNotificaciones.IsToggled = (status == PermissionStatus.Granted);

        SwitchNotificaciones.Toggled += AlCambiarSwitchNotificaciones;
    }

    private async void AlCambiarSwitchNotificaciones(object sender, ToggledEventArgs e)
    {
        // Turning the switch off changes no permission; it only moves the switch.
        if (e.Value == true) // Si el usuario quiere encender las notificaciones
        {
            // Verificamos y pedimos el permiso
            var status = await Permissions.CheckStatusAsync<Permissions.PostNotifications>();

            if (status != PermissionStatus.Granted)
            {
                // The request dialog is only shown when the permission is not already granted.
                status = await Permissions.RequestAsync<Permissions.PostNotifications>();
            }

            // Si al final el permiso no se concedió
            if (status != PermissionStatus.Granted)
            {
                // Revertimos el switch visualmente sin disparar el evento de nuevo
                SwitchNotificaciones.Toggled -= AlCambiarSwitchNotificaciones;
                SwitchNotificaciones.IsToggled = false;
                SwitchNotificaciones.Toggled += AlCambiarSwitchNotificaciones;

                // Mostramos un aviso explicando por qué no funcionará
                await Shell.Current.DisplayAlert("Permisos necesarios",
                    "Para recibir avisos de sorteos, debes habilitar los permisos de notificación en la configuración de tu teléfono.", "OK");

                return; // Salimos de la función
            }
        }
    }
}
