/*
 * Lists the payment methods from the API. When one is tapped, its id is written into the payment
 * that came in through navigation, and that same object is forwarded to the payment detail page.
 * The methods start loading in the constructor, whether or not the Pago parameter has arrived yet.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The payment methods; the one picked leads to its account.
    /// </summary>
    [QueryProperty(nameof(Pago), "Pago")]
    public partial class MetodosPagoViewModel : ObservableObject
    {
        private readonly IPagosService _pagosService;
        private readonly string _urlBase;

        /// <summary>
        /// Set by Shell from the navigation parameter named Pago. The same instance is passed on to
        /// the next page with MetodoPagoId filled in.
        /// </summary>
        public PagoDto Pago { get; set; }

        [ObservableProperty] private ObservableCollection<TipoPagoDto> metodos = new();
        [ObservableProperty] private bool isBusy;

        public MetodosPagoViewModel(IPagosService pagosService, IConfiguration configuration)
        {
            _pagosService = pagosService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;
            _ = CargarAsync();
        }

        private async Task CargarAsync()
        {
            try
            {
                IsBusy = true;
                // The service's collection is bound directly, with no sorting or filtering.
                Metodos = await _pagosService.GetMetodosPagoAsync($"{_urlBase}/TiposPagos");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task SeleccionarMetodo(TipoPagoDto metodo)
        {
            // Does nothing before the Pago parameter has arrived or when the selection is null.
            if (metodo == null || Pago == null) return;
            Pago.MetodoPagoId = metodo.TipoPagoId;
            await Shell.Current.GoToAsync("DetallePagoPage", new Dictionary<string, object> { { "Pago", Pago } });
        }
    }
}
