/*
 * Page bound to the injected ReferidosViewModel; the page adds no behaviour beyond setting that
 * binding context.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class ReferidosPage : ContentPage
{
    private readonly ReferidosViewModel _viewModel;

    public ReferidosPage(ReferidosViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
