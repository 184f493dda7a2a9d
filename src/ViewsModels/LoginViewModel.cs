using Microsoft.Extensions.Configuration;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Login;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The older name of the login screen's view model; it adds nothing to LoginNewViewModel.
    /// </summary>
    public partial class LoginViewModel : LoginNewViewModel
    {
        public LoginViewModel(ILoginService loginService, IGoogleAuthService googleAuthService, UserSessionService sessionService,
            IAlertService alertService, IConfiguration configuration)
            : base(loginService, googleAuthService, sessionService, alertService, configuration)
        {
        }
    }
}
