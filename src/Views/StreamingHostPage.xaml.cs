namespace PELRAFEN.Views;
using PELRAFEN.ViewsModels;
using Microsoft.Maui.Controls;

public partial class StreamingHostPage : ContentPage
{
    public StreamingHostPage(StreamingViewModel viewModel)
    {
        InitializeComponent();
        // Set after InitializeComponent so the bindings of the StreamingView content resolve
        // against this view model.
        BindingContext = viewModel;
    }

    /// <summary>
    /// Runs on every appearance, not once, so returning to this page reloads the broadcast list
    /// each time.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Ejecuta el comando para cargar transmisiones apenas se muestre la página
        if (BindingContext is StreamingViewModel vm)
        {
            vm.CargarTransmisionesCommand.Execute(null);
        }
    }
}
