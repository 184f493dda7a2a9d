/*
 * Shows the client's referrals with the total of their rewards, and shares an invitation text that
 * carries the client's referral code. The code and the link are read from the session user once,
 * in the constructor. The list loads in the background from the referrals service.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Referidos;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The people the client referred, what they earned, and the invitation to share.
    /// </summary>
    public partial class ReferidosViewModel : ObservableObject
    {
        private readonly IReferidosService _referidosService;
        private readonly UserSessionService _sessionService;

        [ObservableProperty] private ObservableCollection<ReferidoUiDto> referidos = new();
        [ObservableProperty] private decimal totalGanado;
        [ObservableProperty] private string codigoReferido;
        [ObservableProperty] private string linkInvitacion;
        [ObservableProperty] private bool isBusy;

        public ReferidosViewModel(IReferidosService referidosService, UserSessionService sessionService)
        {
            _referidosService = referidosService;
            _sessionService = sessionService;
            // Null when there is no session user, and it is not read again if the user logs in
            // later.
            CodigoReferido = _sessionService.CurrentUser?.Codigo_Referido;
            // Built even when the code is null. Compartir checks the code, not the link.
            LinkInvitacion = $"https://app.example/invite/{CodigoReferido}";
            _ = CargarAsync();
        }

        private async Task CargarAsync()
        {
            try
            {
                IsBusy = true;
                var lista = await _referidosService.ObtenerReferidosAsync();
                Referidos = new ObservableCollection<ReferidoUiDto>(lista);
                // TotalGanado is the plain sum of Recompensa over every listed referral. An empty
                // list gives 0.
                TotalGanado = lista.Sum(r => r.Recompensa);
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task Compartir()
        {
            // Without a code there is nothing to invite with, so the share sheet is not opened.
            if (string.IsNullOrEmpty(CodigoReferido)) return;
            await Share.Default.RequestAsync(new ShareTextRequest
            {
                Title = "Invita a un amigo",
                Text = $"Financia tu moto con PELRAFEN usando mi código {CodigoReferido}",
                Uri = LinkInvitacion
            });
        }
    }
}
