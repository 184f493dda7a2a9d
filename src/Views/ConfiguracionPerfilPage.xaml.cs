/*
 * Shows a page whose XAML bindings take their data from a view model passed into the constructor.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views
{
    public partial class ConfiguracionPerfilPage : ContentPage
    {
        private readonly ConfiguracionPerfilViewModel _viewModel;

        public ConfiguracionPerfilPage(ConfiguracionPerfilViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            // XAML bindings on this page take their values from this injected view model.
            BindingContext = _viewModel;
        }

    }
}
