/*
 * Page for one plan's detail, bound to the injected CatalogoDetalleViewModel, which loads the plan
 * once navigation sets PlanId.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class CatalogoDetallePage : ContentPage
{
    private readonly CatalogoDetalleViewModel _viewModel;

    public CatalogoDetallePage(CatalogoDetalleViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
