/*
 * History tab content bound to the injected HistorialViewModel; MainPage resolves it when tab 1 is
 * chosen.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class HistorialView : ContentView
{
    public HistorialView(HistorialViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
