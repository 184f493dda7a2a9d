/*
 * Page bound to the injected NotificacionesViewModel; the page adds no behaviour beyond setting
 * that binding context.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class NotificacionesPage : ContentPage
{
    private readonly NotificacionesViewModel _viewModel;

    public NotificacionesPage(NotificacionesViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
