/*
 * Page bound to the injected DetallePagoViewModel; the page adds no behaviour beyond setting that
 * binding context.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class DetallePagoPage : ContentPage
{
    private readonly DetallePagoViewModel _viewModel;

    public DetallePagoPage(DetallePagoViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
