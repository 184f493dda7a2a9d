/*
 * Page bound to the injected MetodosPagoViewModel; the page adds no behaviour beyond setting that
 * binding context.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class MetodosPagoPage : ContentPage
{
    private readonly MetodosPagoViewModel _viewModel;

    public MetodosPagoPage(MetodosPagoViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
