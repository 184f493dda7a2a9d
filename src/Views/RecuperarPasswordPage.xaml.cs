/*
 * Page bound to the injected RecuperarPasswordViewModel; the page adds no behaviour beyond setting
 * that binding context.
 */
using PELRAFEN.ViewModels;

namespace PELRAFEN.Views;

public partial class RecuperarPasswordPage : ContentPage
{
    private readonly RecuperarPasswordViewModel _viewModel;

    public RecuperarPasswordPage(RecuperarPasswordViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
