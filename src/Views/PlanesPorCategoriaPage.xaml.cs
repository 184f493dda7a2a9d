/*
 * Page bound to the injected PlanesPorCategoriaViewModel; the page adds no behaviour beyond
 * setting that binding context.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class PlanesPorCategoriaPage : ContentPage
{
    private readonly PlanesPorCategoriaViewModel _viewModel;

    public PlanesPorCategoriaPage(PlanesPorCategoriaViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
