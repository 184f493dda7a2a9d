/*
 * Page built from its markup that uses the view model it is given as its binding source.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class RegisterPage : ContentPage
{
    private readonly RegisterViewModel? _viewModel;

    public RegisterPage(RegisterViewModel? viewModel)
    {
        InitializeComponent();
        // A null view model leaves the page without a binding source.
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
