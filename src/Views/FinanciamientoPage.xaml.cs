using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class FinanciamientoPage : ContentPage
{
    private readonly FinanciamientoViewModel _viewModel;

    public FinanciamientoPage(FinanciamientoViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
        // The card of the latest request shares the view model that FinanciamientoViewModel fills.
        SolicitudEnCursoHost.Content = new Controles.CtrlSolicitud(viewModel.SolicitudEnCurso);
    }
}
