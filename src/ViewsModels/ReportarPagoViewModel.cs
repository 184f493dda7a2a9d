/*
 * Collects the origin bank, reference number and receipt image for a payment that Shell navigation
 * passes in, then reports it. Pago and NombreMetodo arrive as query properties. SeleccionarBanco
 * and AdjuntarCapture fill the bank and the receipt from popups. EnviarReporte checks all three
 * values, uploads the receipt, writes its URL and the other fields into the same Pago object, and
 * then posts it. The upload has to succeed before the report is sent, because the report carries
 * the uploaded file's URL. IsBusy stops a second send while one is still running.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Views.Popups;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// Reports a made payment: the bank it came from, its reference and the receipt, which is
    /// uploaded first. The payment is sent pending ("P") for review.
    /// </summary>
    [QueryProperty(nameof(Pago), "Pago")]
    [QueryProperty(nameof(NombreMetodo), "NombreMetodo")]
    public partial class ReportarPagoViewModel : ObservableObject
    {
        /// <summary>
        /// Fixed list for the bank picker. The chosen name is not kept in a field of its own; it is
        /// only appended to the payment's observations.
        /// </summary>
        private static readonly List<string> Bancos = new()
        {
            "Banco de Venezuela", "Banesco", "Mercantil", "BBVA Provincial", "Banco Nacional de Crédito", "Bancamiga", "Banco del Tesoro"
        };

        private readonly IPagosService _pagosService;
        private readonly IAlertService _alertService;
        /// <summary>
        /// Receipt chosen in AdjuntarCapture. It stays null until a photo is taken or picked, and
        /// EnviarReporte will not send while it is null.
        /// </summary>
        private FileResult _comprobante;

        /// <summary>
        /// Set by navigation. EnviarReporte does nothing while it is null, and it changes this same
        /// instance before sending it.
        /// </summary>
        public PagoDto Pago { get; set; }

        [ObservableProperty] private string nombreMetodo;
        [ObservableProperty] private string bancoOrigen;
        [ObservableProperty] private string numeroReferencia;
        [ObservableProperty] private bool hasImage;
        [ObservableProperty] private ImageSource captureImage;
        [ObservableProperty] private string textoBotonFoto = "Toca para adjuntar el comprobante";
        [ObservableProperty] private bool isBusy;

        public ReportarPagoViewModel(IPagosService pagosService, IAlertService alertService)
        {
            _pagosService = pagosService;
            _alertService = alertService;
        }

        [RelayCommand]
        private async Task SeleccionarBanco()
        {
            var popup = new SelectorSimplePopup(Bancos, "Banco de origen");
            // If the popup closes without a choice, the result is not a string, so the previous
            // bank is kept.
            if (await Shell.Current.CurrentPage.ShowPopupAsync(popup) is string banco)
                BancoOrigen = banco;
        }

        [RelayCommand]
        private async Task AdjuntarCapture()
        {
            var opcion = await Shell.Current.CurrentPage.ShowPopupAsync(new RalsarexActionSheet("Comprobante de pago")) as string;
            // Any other answer from the action sheet, including closing it, maps to null. A
            // cancelled capture or pick also gives null. Both cases hit the early return and keep
            // the previous receipt.
            FileResult archivo = opcion switch
            {
                "Camara" => await MediaPicker.Default.CapturePhotoAsync(),
                "Archivo" => await MediaPicker.Default.PickPhotoAsync(),
                _ => null
            };
            if (archivo == null) return;

            _comprobante = archivo;
            CaptureImage = ImageSource.FromFile(archivo.FullPath);
            HasImage = true;
            TextoBotonFoto = archivo.FileName;
        }

        [RelayCommand]
        private async Task EnviarReporte()
        {
            // Returning while IsBusy is set stops a double tap from uploading and reporting twice.
            if (IsBusy || Pago == null) return;
            if (string.IsNullOrWhiteSpace(BancoOrigen) || string.IsNullOrWhiteSpace(NumeroReferencia) || _comprobante == null)
            {
                await _alertService.ShowAlertAsync("Reportar pago", "Selecciona el banco de origen, escribe la referencia y adjunta el comprobante.");
                return;
            }

            try
            {
                IsBusy = true;
                var subida = await _pagosService.UploadComprobanteAsync(_comprobante);
                // A failed upload or an empty URL stops here, before Pago has been changed.
                if (!subida.Action || string.IsNullOrEmpty(subida.Data))
                {
                    await _alertService.ShowErrorAsync("No se pudo subir el comprobante.");
                    return;
                }

                Pago.ComprobanteUrl = subida.Data;
                Pago.Referencia = NumeroReferencia.Trim();
                Pago.FechaPago = DateTime.Now;
                Pago.Estatus = "P";
                // Appends to the existing observations. For example, "Cuota 3" with the bank
                // "Banesco" becomes "Cuota 3 - Banco origen: Banesco", and empty observations give
                // " - Banco origen: Banesco".
                Pago.Observaciones = $"{Pago.Observaciones} - Banco origen: {BancoOrigen}";

                if (!await _pagosService.ReportarPagoAsync(new CrearPagoRequest { PagoDto = Pago }))
                {
                    await _alertService.ShowErrorAsync("No se pudo reportar el pago.");
                    return;
                }

                await _alertService.ShowSuccessAsync("Tu pago fue reportado y será verificado.");
                await Shell.Current.GoToAsync("//MainPage");
            }
            finally
            {
                // Runs on every exit, including the early returns after a failed upload or report,
                // so IsBusy does not stay true.
                IsBusy = false;
            }
        }
    }
}
