/*
 * Builds a MAUI view from its XAML and binds it to the view model passed to its constructor.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PELRAFEN.ViewsModels;
namespace PELRAFEN.Views.Controles;

public partial class CtrlSolicitud : ContentView
{
    private readonly CtrlSolicitudViewModel _viewModel;

    public CtrlSolicitud(CtrlSolicitudViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }
}
