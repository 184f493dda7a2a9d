using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class DashboardView : ContentView
{
    // Guardamos una referencia al ViewModel para poder llamar a sus comandos
    private readonly DashboardViewModel _viewModel;

    public DashboardView(DashboardViewModel viewModel)
    {
        // InitializeComponent must run before BindingContext is set so the compiled XAML bindings
        // attach to this view model.
        InitializeComponent();

        // Guardamos la referencia y se la asignamos al binding actual
        _viewModel = viewModel;
        BindingContext = _viewModel;
    }
}
