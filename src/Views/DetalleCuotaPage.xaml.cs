/*
 * MAUI page whose XAML bindings read from the view model given to its constructor.
 */
using PELRAFEN.ViewsModels;
using Microsoft.Maui.Controls;


namespace PELRAFEN.Views;

public partial class DetalleCuotaPage : ContentPage
{
    private readonly DetalleCuotaViewModel _viewModel;
    public DetalleCuotaPage(DetalleCuotaViewModel viewModel)
    {
        InitializeComponent();
        // Set after InitializeComponent, once the XAML controls exist.
        BindingContext = viewModel;
        _viewModel = viewModel; // guardar por si querés referirte luego
    }

}
