/*
 * Turns the social links from the service into items for the live-stream list, each with a name,
 * URL, colour and icon geometry. Loading happens only when CargarTransmisiones runs, not in the
 * constructor, and each run replaces the whole collection.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls.Shapes;
using PELRAFEN.Services.RedesSociales;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// One link where the raffle is streamed live.
    /// </summary>
    public class RedSocialLiveItem
    {
        public string Nombre { get; set; }
        public string Url { get; set; }
        public Color ColorFondo { get; set; }
        public Geometry IconoGeometry { get; set; }
    }

    /// <summary>
    /// The live raffle links, taken from the social links.
    /// </summary>
    public partial class StreamingViewModel : ObservableObject
    {
        private readonly IRedesSocialesService _redesService;

        [ObservableProperty] private ObservableCollection<RedSocialLiveItem> transmisiones = new();
        [ObservableProperty] private bool isBusy;

        public StreamingViewModel(IRedesSocialesService redesService)
        {
            _redesService = redesService;
        }

        [RelayCommand]
        private async Task CargarTransmisiones()
        {
            // Skips the call while an earlier load is still running.
            if (IsBusy) return;
            try
            {
                IsBusy = true;
                var redes = await _redesService.GetRedesSocialesAsync();
                // A non-blank Titulo is used in place of the network name. The colour match
                // lower-cases the name, so "YouTube" with an empty Titulo shows as "YouTube" with
                // the youtube colour. A null name, or one not in the list such as "Telegram", gets
                // the default colour. Each item builds its own converter, and the icon is null
                // when the converter returns something other than a Geometry.
                Transmisiones = new ObservableCollection<RedSocialLiveItem>(redes.Select(r => new RedSocialLiveItem
                {
                    Nombre = string.IsNullOrWhiteSpace(r.Titulo) ? r.NombreRedSocial : r.Titulo,
                    Url = r.UrlRedSocial,
                    ColorFondo = r.NombreRedSocial?.ToLowerInvariant() switch
                    {
                        "youtube" => Color.FromArgb("#FF0000"),
                        "instagram" => Color.FromArgb("#C13584"),
                        "facebook" => Color.FromArgb("#1877F2"),
                        "tiktok" => Color.FromArgb("#010101"),
                        "whatsapp" => Color.FromArgb("#25D366"),
                        _ => Color.FromArgb("#2D3E50")
                    },
                    IconoGeometry = new Converters.StringToGeometryConverter().Convert(r.IconoPath, typeof(Geometry), null, null) as Geometry
                }));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
