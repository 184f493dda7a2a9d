/*
 * Loads the support and social links once, when the view model is created, and opens a link in the
 * system's handler when it is tapped.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PELRAFEN.DTOs;
using PELRAFEN.Services.RedesSociales;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The support links; a tap opens the link.
    /// </summary>
    public partial class SoporteViewModel : ObservableObject
    {
        private readonly IRedesSocialesService _redesService;

        [ObservableProperty] private ObservableCollection<RedSocialDTO> redes = new();
        [ObservableProperty] private bool isBusy;

        public SoporteViewModel(IRedesSocialesService redesService)
        {
            _redesService = redesService;
            // Not awaited, so the constructor returns before the links arrive. Redes is replaced
            // with a new collection once they load.
            _ = CargarAsync();
        }

        private async Task CargarAsync()
        {
            try
            {
                IsBusy = true;
                Redes = new ObservableCollection<RedSocialDTO>(await _redesService.GetRedesSocialesAsync());
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task AbrirRed(RedSocialDTO red)
        {
            // Does nothing for a null item or for one without a URL.
            if (string.IsNullOrWhiteSpace(red?.UrlRedSocial)) return;
            await Launcher.Default.OpenAsync(red.UrlRedSocial);
        }
    }
}
