/*
 * Works out how much the user pays to settle the selected instalment and, optionally, the
 * following ones up to CuotaObjetivo. Navigation supplies Cuotas, Solicitud and Cuota. Setting
 * Cuota loads the active admin rate and then runs Recalcular. Every later change of CuotaObjetivo
 * runs Recalcular again. Recalcular keeps _montoTotal and the shown texts in step. IrAMetodos
 * hands that total to the payment methods page, and SolicitarAyuda opens the WhatsApp link with
 * the same concept text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.RedesSociales;
using PELRAFEN.Services.TasasAdmins;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The pending instalment and, through the slider, the later ones paid with it. The amount is
    /// their sum plus the active admin rate, a percentage.
    /// </summary>
    public partial class DetalleCuotaViewModel : ObservableObject, IQueryAttributable
    {
        private readonly ITasaAdminService _tasaAdminService;
        private readonly IRedesSocialesService _redesService;
        private readonly IAlertService _alertService;
        private readonly UserSessionService _sessionService;
        /// <summary>
        /// _tasa is a percentage and stays 0 until a rate is loaded. _montoTotal is the rounded
        /// amount that IrAMetodos sends.
        /// </summary>
        private decimal _tasa;
        private decimal _montoTotal;

        public List<CuotaDto> Cuotas { get; set; } = new();
        public SolicitudDto Solicitud { get; set; }

        [ObservableProperty] private CuotaDto cuota;
        [ObservableProperty] private double totalCuotas = 1;
        [ObservableProperty] private double cuotaProximaAPagar;
        [ObservableProperty] private double cuotaObjetivo;
        [ObservableProperty] private int cuotasSeleccionadas;
        [ObservableProperty] private string montoMostrar;
        [ObservableProperty] private string concepto;
        [ObservableProperty] private DateTime fechaVencimiento;
        [ObservableProperty] private bool isBusy;

        public DetalleCuotaViewModel(ITasaAdminService tasaAdminService, IRedesSocialesService redesService, IAlertService alertService,
            UserSessionService sessionService)
        {
            _tasaAdminService = tasaAdminService;
            _redesService = redesService;
            _alertService = alertService;
            _sessionService = sessionService;
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // Cuotas and Solicitud are assigned before Cuota because OnCuotaChanged reads Cuotas.
            // A missing list becomes empty.
            Cuotas = query.TryGetValue("Cuotas", out var cuotas) ? (List<CuotaDto>)cuotas : new();
            Solicitud = query.TryGetValue("Solicitud", out var solicitud) ? solicitud as SolicitudDto : null;
            if (query.TryGetValue("Cuota", out var cuota))
                Cuota = cuota as CuotaDto;
        }

        async partial void OnCuotaChanged(CuotaDto value)
        {
            if (value == null) return;
            // The slider's maximum is the highest instalment number in the list, or the selected
            // number when the list is empty. The slider starts at the selected instalment.
            TotalCuotas = Cuotas.Count > 0 ? Cuotas.Max(c => c.NumeroCuota) : value.NumeroCuota;
            CuotaProximaAPagar = value.NumeroCuota;
            // Setting CuotaObjetivo may already run Recalcular with the previous rate. The call at
            // the end repeats it with the rate just loaded.
            CuotaObjetivo = value.NumeroCuota;
            try
            {
                IsBusy = true;
                var tasa = await _tasaAdminService.GetTasaAdminActivaAsync();
                // A missing rate counts as 0. On an exception, _tasa keeps its previous value and
                // the amount is still recalculated.
                _tasa = tasa?.Data?.Valor ?? 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error obteniendo la tasa: {ex.Message}");
            }
            finally
            {
                IsBusy = false;
            }
            Recalcular();
        }

        partial void OnCuotaObjetivoChanged(double value) => Recalcular();

        private void Recalcular()
        {
            if (Cuota == null) return;
            var desde = Cuota.NumeroCuota;
            // Rounds the slider position and never goes below the selected instalment. Example:
            // with instalment 3 and the slider at 5.4, instalments 3 to 5 are selected; with the
            // slider at 2.0, only 3 is selected.
            var hasta = Math.Max(desde, (int)Math.Round(CuotaObjetivo));
            var seleccion = Cuotas.Where(c => c.NumeroCuota >= desde && c.NumeroCuota <= hasta).ToList();
            // When Cuotas holds nothing in the range, only the selected instalment is charged.
            if (seleccion.Count == 0) seleccion.Add(Cuota);

            CuotasSeleccionadas = seleccion.Count;
            var suma = seleccion.Sum(c => c.Monto);
            // Example: three instalments of 100.00 at a rate of 2 give 300 + 6 = 306.00.
            // Math.Round on a decimal rounds midpoints to even by default.
            _montoTotal = Math.Round(suma + suma * _tasa / 100m, 2);
            MontoMostrar = $"$ {_montoTotal:N2}";
            // The due date is taken from the last instalment in the selection, in the order of
            // Cuotas.
            FechaVencimiento = seleccion.Last().FechaVencimiento;
            var plan = Solicitud?.PlanDto?.Titulo;
            Concepto = seleccion.Count == 1
                ? $"Pago de la cuota {desde} del plan {plan}"
                : $"Pago de las cuotas {desde} a {hasta} del plan {plan}";
        }

        [RelayCommand]
        private async Task SolicitarAyuda()
        {
            var whatsapp = await _redesService.GetRedSocialByNombreAsync("WhatsApp");
            // A blank link shows an error instead of opening anything.
            if (string.IsNullOrWhiteSpace(whatsapp.UrlRedSocial))
            {
                await _alertService.ShowErrorAsync("No hay un canal de ayuda disponible.");
                return;
            }
            // The text parameter is joined with "&" when the link already has a query string and
            // with "?" otherwise. The concept is URL-escaped.
            var separador = whatsapp.UrlRedSocial.Contains('?') ? "&" : "?";
            await Launcher.Default.OpenAsync($"{whatsapp.UrlRedSocial}{separador}text={Uri.EscapeDataString(Concepto ?? string.Empty)}");
        }

        [RelayCommand]
        private async Task IrAMetodos()
        {
            if (Cuota == null) return;
            // NumeroCuota is the highest instalment covered by this amount. A missing request or
            // user id is sent as Guid.Empty.
            var pago = new PagoDto
            {
                SolicitudId = Solicitud?.SolicitudId ?? Guid.Empty,
                UsuarioId = _sessionService.CurrentUser?.UsuarioId ?? Guid.Empty,
                NumeroCuota = Math.Max(Cuota.NumeroCuota, (int)Math.Round(CuotaObjetivo)),
                Monto = _montoTotal,
                Observaciones = Concepto
            };
            await Shell.Current.GoToAsync("MetodosPagoPage", new Dictionary<string, object> { { "Pago", pago } });
        }
    }
}
