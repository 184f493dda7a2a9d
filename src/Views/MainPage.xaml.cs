/*
 * Hosts the main tabs. It listens for TabActiva changes on MainViewModel and puts the view for
 * that index into TabContent, resolving the view from the service provider. Index 1 is the
 * history, 3 is support and 4 is the profile, and any other value, including 0 and 2, shows the
 * dashboard.
 */
using System.ComponentModel;
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class MainPage : ContentPage
{
    private readonly MainViewModel _viewModel;
    private readonly IServiceProvider _services;

    public MainPage(MainViewModel viewModel, IServiceProvider services)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
        _services = services;
        // The handler is subscribed before the first tab is shown, so later tab changes from the
        // view model swap the content, while the first tab comes straight from the current value.
        _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        MostrarTab(_viewModel.TabActiva);
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Changes to any other property leave the shown tab as it is.
        if (e.PropertyName == nameof(MainViewModel.TabActiva))
            MostrarTab(_viewModel.TabActiva);
    }

    // Each switch builds the tab anew, so it shows the data as it is now. PerfilView finds its own
    // view model.
    private void MostrarTab(int indice)
    {
        // e.g. TabActiva 2 has no case of its own, so it shows DashboardView.
        View vista = indice switch
        {
            1 => _services.GetRequiredService<HistorialView>(),
            3 => _services.GetRequiredService<SoporteView>(),
            4 => _services.GetRequiredService<PerfilView>(),
            _ => _services.GetRequiredService<DashboardView>()
        };
        TabContent.Content = vista;
    }
}
