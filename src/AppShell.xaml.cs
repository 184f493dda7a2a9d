/*
 * Registers the shell's named page routes and provides navigation helpers that go to the dashboard
 * and drop the landing item, rebuild the shell, return to the landing route, handle flyout menu
 * clicks and open a chat link. Routes registered here are the names later passed to GoToAsync, and
 * each helper's failure path shows a MensajePopup over the current main page with the exception
 * message.
 */
using CommunityToolkit.Maui.Views;

namespace PELRAFEN
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();

            // Registro de rutas de navegación
            Routing.RegisterRoute("RegisterPage", typeof(Views.RegisterPage));
            // Each route name is the string given to GoToAsync for relative navigation; a query
            // string after it, as in "CrearContraseniaPage?Token=abc", hands values to the page.
            Routing.RegisterRoute("LoginPage", typeof(Views.LoginPage));
            Routing.RegisterRoute("LoginNewPage", typeof(Views.LoginNewPage));
            Routing.RegisterRoute("FinanciamientoPage", typeof(Views.FinanciamientoPage));
            Routing.RegisterRoute("PagosPage", typeof(Views.PagosPage));
            Routing.RegisterRoute("DocumentosPage", typeof(Views.DocumentosPage));
            Routing.RegisterRoute("ReferidosPage", typeof(Views.ReferidosPage));
            Routing.RegisterRoute("CatalogoDetallePage", typeof(Views.CatalogoDetallePage));
            Routing.RegisterRoute("DetalleCuotaPage", typeof(Views.DetalleCuotaPage));
            Routing.RegisterRoute("MetodosPagoPage", typeof(Views.MetodosPagoPage));
            Routing.RegisterRoute("ReportarPagoPage", typeof(Views.ReportarPagoPage));
            Routing.RegisterRoute("DetallePagoPage", typeof(Views.DetallePagoPage));
            Routing.RegisterRoute("ConfiguracionPerfilPage", typeof(Views.ConfiguracionPerfilPage));
            Routing.RegisterRoute("CambiarPasswordPage", typeof(Views.CambiarPasswordPage));
            Routing.RegisterRoute("RecuperarPasswordPage", typeof(Views.RecuperarPasswordPage));
            Routing.RegisterRoute("StreamingHostPage", typeof(Views.StreamingHostPage));
            Routing.RegisterRoute("CrearContraseniaPage", typeof(Views.CrearContraseniaPage));
            Routing.RegisterRoute("NotificacionesPage", typeof(Views.NotificacionesPage));
            Routing.RegisterRoute("PlanesPorCategoriaPage", typeof(Views.PlanesPorCategoriaPage));
        }

        // Método puente para mandar a la MainPage (Dashboard) y quitar la LandingPage
        public async Task HideLandingPageAndNavigateToDashboard()
        {
            try
            {
                // The shell navigates to the dashboard before removing the landing item, so the
                // removal happens only once the landing page is no longer the one on screen.
                await Shell.Current.GoToAsync("//MainPage");

                // The Contains check makes repeated calls harmless once the landing item is
                // already gone.
                if (Items.Contains(LandingPageShell))
                {
                    Items.Remove(LandingPageShell);
                }
            }
            catch (Exception ex)
            {
                var popup = new Views.MensajePopup("Error", $"Ocurrió un error: {ex.Message}", "Aceptar");
                await Application.Current.MainPage.ShowPopupAsync(popup);
            }
        }

        public async Task ReiniciarApp()
        {
            // A new AppShell rebuilds every item from XAML, including a landing item removed
            // earlier, and runs the route registrations again.
            Application.Current.MainPage = new AppShell();
        }


        // ACCIÓN PARA REGRESAR A LA VISTA INICIAL
        public async Task ReiniciarAplicacionShell()
        {
            // Usamos la sintaxis de ruta absoluta para regresar a la vista inicial
            await Shell.Current.GoToAsync("///LandingPage");
        }

        // Cierra el menú lateral y navega a la ruta del elemento
        private async void MenuItem_Clicked(object sender, EventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                // The route comes from the menu item's CommandParameter; an item with no parameter
                // is ignored.
                string route = menuItem.CommandParameter?.ToString();

                if (route != null)
                {
                    Shell.Current.FlyoutIsPresented = false;
                    // The flyout is closed first and given a moment to animate before navigation
                    // starts.
                    await Task.Delay(100); // Importante para animaciones suaves
                    await Shell.Current.GoToAsync(route);
                }
            }
        }

        // Boton WhatsApp
        private async void Button_Clicked(object sender, EventArgs e)
        {
            string numTelefonico = "580000000000";
            string titulo = $"Hola, necesito información.";
            // The message is percent-encoded so spaces, commas and accented letters stay intact
            // inside the query string.
            string mensajeCodificado = Uri.EscapeDataString(titulo);
            string urlWhatsApp = $"whatsapp://send?phone={numTelefonico}&text={mensajeCodificado}";

            try
            {
                // If no installed app handles the whatsapp scheme, the same number and text are
                // opened as an https link instead.
                bool canOpen = await Launcher.Default.CanOpenAsync(urlWhatsApp);
                if (canOpen)
                {
                    await Launcher.Default.OpenAsync(urlWhatsApp);
                }
                else
                {
                    string urlWeb = $"https://wa.me/{numTelefonico}?text={mensajeCodificado}";
                    await Launcher.Default.OpenAsync(urlWeb);
                }
            }
            catch (Exception ex)
            {
                // Any launcher failure is shown in the same popup style as the dashboard
                // navigation error.
                var popup = new Views.MensajePopup("Error", $"Ocurrió un error: {ex.Message}", "Aceptar");
                await Application.Current.MainPage.ShowPopupAsync(popup);
            }
        }

    }
}
