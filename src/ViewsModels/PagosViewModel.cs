/*
 * Builds the payment schedule of the client's latest approved request. It fetches the user's
 * requests and keeps the newest one with Estatus "A". From the payment history it takes only the
 * count of paid instalments. Every instalment is then generated locally from the plan's count,
 * amount and frequency. The chosen request is kept in a field so the pay command can pass it, with
 * the whole schedule, to the instalment detail page.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Solicitudes;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The instalments of the approved request: PAGADA up to the last one an approved payment
    /// covers, then one PENDIENTE, the rest FUTURA. Due dates run from the request date by the
    /// plan's frequency.
    /// </summary>
    public partial class PagosViewModel : ObservableObject
    {
        private readonly ISolicitudesService _solicitudesService;
        private readonly IPagosService _pagosService;
        private readonly UserSessionService _sessionService;
        private readonly string _urlBase;
        /// <summary>
        /// The request the schedule was built from. It is null when the user has no approved
        /// request.
        /// </summary>
        private SolicitudDto _solicitud;

        [ObservableProperty] private ObservableCollection<CuotaDto> cuotas = new();
        [ObservableProperty] private string tituloPlan;
        [ObservableProperty] private bool sinCredito;
        [ObservableProperty] private bool isBusy;

        public PagosViewModel(ISolicitudesService solicitudesService, IPagosService pagosService, UserSessionService sessionService,
            IConfiguration configuration)
        {
            _solicitudesService = solicitudesService;
            _pagosService = pagosService;
            _sessionService = sessionService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;

            _ = CargarAsync();
        }

        private async Task CargarAsync()
        {
            if (!_sessionService.IsUserLoggedIn) return;
            try
            {
                IsBusy = true;
                var usuarioId = _sessionService.CurrentUser.UsuarioId;
                var solicitudes = await _solicitudesService.GetSolicitudAsync($"{_urlBase}/Solicitudes/Usuario/{usuarioId}");
                // When there are several approved requests, the one with the latest FechaCreacion
                // wins.
                _solicitud = solicitudes.Where(s => s.Estatus == "A").OrderByDescending(s => s.FechaCreacion).FirstOrDefault();
                // SinCredito is true both when there is no approved request and when the approved
                // request has no plan.
                SinCredito = _solicitud?.PlanDto == null;
                if (SinCredito)
                {
                    Cuotas = new ObservableCollection<CuotaDto>();
                    return;
                }

                var historial = await _pagosService.GetPagosUsuarioAsync($"{_urlBase}/Pagos/Usuario/{usuarioId}");
                var pagadas = historial.CuotasPagadas;
                TituloPlan = _solicitud.PlanDto.Titulo;
                // Without a creation date, today is used as the start, so the due dates move with
                // each day the screen is loaded.
                Cuotas = new ObservableCollection<CuotaDto>(CalcularCuotas(_solicitud.PlanDto, _solicitud.FechaCreacion ?? DateTime.Today, pagadas));
            }
            finally
            {
                IsBusy = false;
            }
        }

        private static List<CuotaDto> CalcularCuotas(PlanResponseDto plan, DateTime inicio, int pagadas)
        {
            var lista = new List<CuotaDto>();
            // Numbering starts at 1. A plan whose Cuotas is 0 or negative gives an empty schedule.
            for (var n = 1; n <= plan.Cuotas; n++)
            {
                lista.Add(new CuotaDto
                {
                    NumeroCuota = n,
                    Monto = plan.Monto_Cuotas,
                    FechaVencimiento = plan.Frecuencia switch
                    {
                        "S" => inicio.AddDays(7 * n),
                        "Q" => inicio.AddDays(15 * n),
                        "A" => inicio.AddYears(n),
                        _ => inicio.AddMonths(n)
                    },
                    Estatus = n <= pagadas ? "PAGADA" : n == pagadas + 1 ? "PENDIENTE" : "FUTURA"
                });
            }
            return lista;
        }

        [RelayCommand]
        private async Task PagarCuota(CuotaDto cuota)
        {
            // PuedePagar is defined on CuotaDto, and an instalment it rejects does not navigate.
            if (cuota == null || !cuota.PuedePagar) return;
            await Shell.Current.GoToAsync("DetalleCuotaPage", new Dictionary<string, object>
            {
                { "Cuota", cuota },
                { "Cuotas", Cuotas.ToList() },
                { "Solicitud", _solicitud }
            });
        }
    }
}
