using System.Windows.Input;

namespace PELRAFEN.Views.Controles
{
    /// <summary>
    /// Componente de navegación de pestañas.
    /// </summary>
    public partial class CtrlPestanias : ContentView
    {
        /// <summary>
        /// Índice de la pestaña activa.
        /// </summary>
        public int TabActiva
        {
            // TabActiva drives the XAML DataTriggers: 0, 1, 3 and 4 whiten a side tab and 2
            // reddens the centre dot; any other value leaves every tab in its default colour.
            get => (int)GetValue(TabActivaProperty);
            set => SetValue(TabActivaProperty, value);
        }

        /// <summary>
        /// Comando al cambiar de pestaña.
        /// </summary>
        public ICommand ComandoCambiarTab
        {
            get => (ICommand)GetValue(ComandoCambiarTabProperty);
            set => SetValue(ComandoCambiarTabProperty, value);
        }

        /// <summary>
        /// Inicializa el componente.
        /// </summary>
        public CtrlPestanias()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Propiedad enlazable para la pestaña activa.
        /// </summary>
        public static readonly BindableProperty TabActivaProperty =
            BindableProperty.Create(nameof(TabActiva), typeof(int), typeof(CtrlPestanias), 0);

        /// <summary>
        /// Propiedad enlazable para el comando de cambio de pestaña.
        /// </summary>
        public static readonly BindableProperty ComandoCambiarTabProperty =
            BindableProperty.Create(nameof(ComandoCambiarTab), typeof(ICommand), typeof(CtrlPestanias));

        /// <summary>
        /// Ejecuta la animación visual en la vista seleccionada.
        /// </summary>
        /// <param name="vista">Vista asociada al elemento tocado.</param>
        /// <returns>Una tarea que se completa cuando ha finalizado la animación.</returns>
        private async Task AnimarPestania(View vista)
        {
            // The sender is cast with as, so a sender that is not a View arrives as null and is
            // skipped without animating.
            if (vista != null)
            {
                // Two 100 ms steps scale the tapped view up to 1.15 and back to 1.0, about 200 ms
                // per tap.
                await vista.ScaleTo(1.15, 100, Easing.CubicOut);
                await vista.ScaleTo(1.0, 100, Easing.CubicIn);
            }
        }

        /// <summary>
        /// Navega a la pestaña de inicio aplicando animación.
        /// </summary>
        private async void IrInicio(object sender, TappedEventArgs e)
        {
            await AnimarPestania(sender as View);
            // The index is sent only after the animation finishes, so the bounce plays before the
            // page changes; with no command bound the tap only animates.
            ComandoCambiarTab?.Execute(0);
        }

        /// <summary>
        /// Navega a la pestaña de historial aplicando animación.
        /// </summary>
        private async void IrHistorial(object sender, TappedEventArgs e)
        {
            await AnimarPestania(sender as View);
            ComandoCambiarTab?.Execute(1);
        }

        /// <summary>
        /// Navega a la pestaña de live aplicando animación.
        /// </summary>
        private async void IrLive(object sender, TappedEventArgs e)
        {
            await AnimarPestania(sender as View);
            // The centre button goes through Shell routing and never calls ComandoCambiarTab, so
            // TabActiva stays unchanged unless the host sets it to 2.
            await Shell.Current.GoToAsync("StreamingHostPage");
        }

        /// <summary>
        /// Navega a la pestaña de soporte aplicando animación.
        /// </summary>
        private async void IrSoporte(object sender, TappedEventArgs e)
        {
            await AnimarPestania(sender as View);
            ComandoCambiarTab?.Execute(3);
        }

        /// <summary>
        /// Navega a la pestaña de perfil aplicando animación.
        /// </summary>
        private async void IrPerfil(object sender, TappedEventArgs e)
        {
            await AnimarPestania(sender as View);
            ComandoCambiarTab?.Execute(4);
        }
    }
}
