using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;

/// <summary>
/// The older name of the login screen; it adds nothing to LoginNewPage.
/// </summary>
public class LoginPage : LoginNewPage
{
    public LoginPage(LoginViewModel viewModel) : base(viewModel)
    {
    }
}
