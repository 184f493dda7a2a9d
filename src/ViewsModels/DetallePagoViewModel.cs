/*
 * Receives a PagoDto through the "Pago" query parameter, formats its amount and loads the details
 * of its payment method from the API. Assigning Pago runs OnPagoChanged, so the detail load starts
 * as soon as navigation sets the property. Continuar passes the same PagoDto and the method's name
 * to the report page, and does nothing until both Pago and Detalle are present.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The account of the chosen method that the client pays into before reporting the payment.
    /// </summary>
    [QueryProperty(nameof(Pago), "Pago")]
    public partial class DetallePagoViewModel : ObservableObject
    {
        private readonly IPagosService _pagosService;
        private readonly string _urlBase;

        [ObservableProperty] private PagoDto pago;
        [ObservableProperty] private TipoPagoDetalleDto detalle;
        [ObservableProperty] private string montoTexto;
        [ObservableProperty] private bool isBusy;

        public DetallePagoViewModel(IPagosService pagosService, IConfiguration configuration)
        {
            _pagosService = pagosService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;
        }

        async partial void OnPagoChanged(PagoDto value)
        {
            if (value == null) return;
            MontoTexto = $"$ {value.Monto:N2}";
            try
            {
                IsBusy = true;
                // MetodoPagoId from the PagoDto chooses which TiposPagos entry is fetched. IsBusy
                // is cleared even if the call throws.
                Detalle = await _pagosService.GetDetallePagoAsync($"{_urlBase}/TiposPagos/{value.MetodoPagoId}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task Continuar()
        {
            if (Pago == null || Detalle == null) return;
            await Shell.Current.GoToAsync("ReportarPagoPage", new Dictionary<string, object>
            {
                { "Pago", Pago },
                { "NombreMetodo", Detalle.Nombre }
            });
        }
    }
}
