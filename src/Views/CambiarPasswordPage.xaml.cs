/*
 * Builds the password-change page and binds it to the view model given by the caller.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views
{
    public partial class CambiarPasswordPage : ContentPage
    {
        private readonly CambiarPasswordViewModel _viewModel;

        public CambiarPasswordPage(CambiarPasswordViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            // The XAML bindings on this page resolve against this view model.
            BindingContext = _viewModel;
        }
    }
}
