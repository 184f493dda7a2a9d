/*
 * Page bound to the injected PagosViewModel; the page adds no behaviour beyond setting that
 * binding context.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class PagosPage : ContentPage
{
    private readonly PagosViewModel _viewModel;

    public PagosPage(PagosViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
