/*
 * Page for creating a password; all its bindings go to the injected CrearContraseniaViewModel.
 */
using PELRAFEN.ViewModels;

namespace PELRAFEN.Views;

public partial class CrearContraseniaPage : ContentPage
{
    private readonly CrearContraseniaViewModel _viewModel;

    public CrearContraseniaPage(CrearContraseniaViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
