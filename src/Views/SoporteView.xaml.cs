/*
 * Support tab content bound to the injected SoporteViewModel; MainPage shows it for tab 3.
 */
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class SoporteView : ContentView
{
    public SoporteView(SoporteViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
