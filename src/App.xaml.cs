using CommunityToolkit.Mvvm.Messaging;
using Plugin.Firebase.CloudMessaging;
using Plugin.Firebase.CloudMessaging.EventArgs;
using PELRAFEN.Messages;

namespace PELRAFEN
{
    public partial class App : Application
    {
        private readonly IServiceProvider _serviceProvider;

        public App(IServiceProvider serviceProvider)
        {
            InitializeComponent();
            _serviceProvider = serviceProvider;

            int temaGuardado = Preferences.Get("AppTheme", 0);
            // The saved theme is applied before the first window is created, so the splash page
            // already renders in it. Without a saved value it falls back to 0, which means follow
            // the system.
            AplicarTema(temaGuardado);

            // Both handlers stay subscribed for the app's lifetime, and every push refreshes the
            // bell whether or not it was tapped.
            CrossFirebaseCloudMessaging.Current.NotificationTapped += OnNotificationTapped;
            CrossFirebaseCloudMessaging.Current.NotificationReceived += OnNotificationReceived;
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            // The first window always shows the splash page, so Shell.Current is null until the
            // splash replaces it. RedirigirACrearContrasenia waits for that.
            return new Window(new Views.SplashTransitionPage());
        }

        protected override void OnStart()
        {
            base.OnStart();

            // 1. Chequear si hay token pendiente por Deep Link (Invitaciones)
            string tokenPendiente = Preferences.Get("SetupPasswordToken", string.Empty);

            // The saved token is removed before navigating, so a password-setup link is acted on
            // at most once across launches, even if the navigation fails.
            if (!string.IsNullOrEmpty(tokenPendiente))
            {
                // Limpiamos la preferencia para que no se dispare de nuevo en futuros inicios
                Preferences.Remove("SetupPasswordToken");

                // Navegamos hacia la página de crear contraseña
                RedirigirACrearContrasenia(tokenPendiente);
            }
        }

        // AL VOLVER A LA APP (Resume) -> Refrescar Campana
        protected override void OnResume()
        {
            base.OnResume();

            // Le avisamos a la app que se reactivó.
            WeakReferenceMessenger.Default.Send(new ActualizarCampanaMessage());
        }

        private void OnNotificationReceived(object? sender, FCMNotificationReceivedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send(new ActualizarCampanaMessage());
        }

        private void OnNotificationTapped(object? sender, FCMNotificationTappedEventArgs e)
        {
            // 1. Avisar que llegó una notificación (para que la campana se entere)
            WeakReferenceMessenger.Default.Send(new ActualizarCampanaMessage());

            // 2. Revisar si el mensaje trae datos
            Dispatcher.Dispatch(async () =>
            {
                try
                {
                    if (e.Notification.Data != null)
                    {
                    }
                }
                catch { }
            });
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);

            // ---------------------------------------------------------
            // 1. LÓGICA DE REFERIDOS
            // ---------------------------------------------------------
            if (uri.Host == "app.example" && uri.Segments.Contains("invite/"))
            {
                string codigoReferido = uri.Segments.LastOrDefault()?.Trim('/');

                if (!string.IsNullOrEmpty(codigoReferido))
                {
                    // The code is only stored here; whatever reads "CodigoReferidoPendiente"
                    // applies it later.
                    Preferences.Set("CodigoReferidoPendiente", codigoReferido);

                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var window = Current?.Windows?.FirstOrDefault();

                        // No alert is shown while no window has a page yet, but the code stays
                        // stored.
                        if (window?.Page != null)
                        {
                            await window.Page.DisplayAlert(
                                "¡Invitación Aplicada!",
                                $"El código de referido {codigoReferido} se ha aplicado con éxito.",
                                "Excelente");
                        }
                    });
                }
            }

            // ---------------------------------------------------------
            // 2. LÓGICA DE SETUP PASSWORD
            // ---------------------------------------------------------
            // Formato esperado: pelrafen://setpassword?token=XYZ
            if (uri.Scheme == "pelrafen" && uri.Host == "setpassword")
            {
                // Extraemos el token de la URL
                // uri.Query devuelve: "?token=XYZ..."
                string token = uri.Query.Replace("?token=", "").Trim();

                if (!string.IsNullOrEmpty(token))
                {
                    // Limpieza preventiva
                    Preferences.Remove("SetupPasswordToken");

                    // Directo a crear contraseña
                    RedirigirACrearContrasenia(token);
                }
            }
        }

        /// <summary>
        /// Runs on the main thread and polls every 100 ms until the Shell exists. The token goes
        /// into the route as it is and reaches the page as the query property "Token".
        /// </summary>
        private void RedirigirACrearContrasenia(string token)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // Esperamos a que el Shell esté disponible (si estamos en Splash)
                    while (Shell.Current == null)
                    {
                        await Task.Delay(100);
                    }

                    // Navegamos pasando el token como Query Property
                    await Shell.Current.GoToAsync($"CrearContraseniaPage?Token={token}");
                }
                catch (Exception)
                {
                    // Silencioso
                }
            });
        }

        /// <summary>
        /// 1 selects Light, 2 selects Dark, and any other value selects Unspecified. The value is
        /// stored exactly as passed, so an unknown number persists and maps to Unspecified again on
        /// the next start.
        /// </summary>
        public static void AplicarTema(int opcion)
        {
            switch (opcion)
            {
                case 1: // Claro
                    Application.Current.UserAppTheme = AppTheme.Light;
                    break;
                case 2: // Oscuro
                    Application.Current.UserAppTheme = AppTheme.Dark;
                    break;
                default: // 0 = Automático
                    Application.Current.UserAppTheme = AppTheme.Unspecified;
                    break;
            }

            // Guardamos la preferencia para que esté disponible si reinician la app
            Preferences.Set("AppTheme", opcion);
        }
    }
}
