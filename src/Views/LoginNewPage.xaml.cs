using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

public partial class LoginNewPage : ContentPage
{
    private readonly LoginNewViewModel _viewModel;

    public LoginNewPage(LoginNewViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
        _viewModel = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Fills the saved user name and shows the fingerprint button after a password login.
        await _viewModel.CargarCredencialesAsync();
    }
}
