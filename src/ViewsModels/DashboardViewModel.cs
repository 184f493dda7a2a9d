/*
 * Builds the five-step progress list for the signed-in user from three sources: the session user,
 * the user's requests and the payment history. CargarAsync runs once from the constructor.
 * Refrescar runs it again after reloading the session user. Each run replaces Pasos with a new
 * collection rather than editing the old one. Each load also stores the paid and total instalment
 * counts in UserSessionService. A step's Opacidad depends on where the first step that is not
 * COMPLETADO sits.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Controls.Shapes;
using PELRAFEN.AppConfiguration;
using PELRAFEN.Models;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Solicitudes;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// "TU RUTA A LA MOTO": registration, documents, request, payments and delivery, each
    /// COMPLETADO, EN PROCESO or PENDIENTE; the steps after the first unfinished one are dimmed.
    /// </summary>
    public partial class DashboardViewModel : ObservableObject
    {
        /// <summary>
        /// These strings are both the status text shown and the value compared when looking for the
        /// first unfinished step.
        /// </summary>
        private const string Completado = "COMPLETADO";
        private const string EnProceso = "EN PROCESO";
        private const string Pendiente = "PENDIENTE";

        private readonly UserSessionService _sessionService;
        private readonly ISolicitudesService _solicitudesService;
        private readonly IPagosService _pagosService;
        private readonly string _urlBase;

        [ObservableProperty] private string nombreUsuario;
        [ObservableProperty] private string fotoPerfil;
        [ObservableProperty] private bool isBusy;
        [ObservableProperty] private bool isRefreshing;
        [ObservableProperty] private ObservableCollection<PasoDashboard> pasos = new();

        public DashboardViewModel(UserSessionService sessionService, ISolicitudesService solicitudesService, IPagosService pagosService,
            IConfiguration configuration)
        {
            _sessionService = sessionService;
            _solicitudesService = solicitudesService;
            _pagosService = pagosService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;

            // Started without being awaited; IsBusy reports the load while it runs.
            _ = CargarAsync();
        }

        [RelayCommand]
        private async Task Refrescar()
        {
            await _sessionService.ActualizarDatosUsuarioAsync(_urlBase);
            await CargarAsync();
            // IsRefreshing is cleared only after both the session reload and CargarAsync have
            // finished.
            IsRefreshing = false;
        }

        private async Task CargarAsync()
        {
            var usuario = _sessionService.CurrentUser;
            if (usuario == null) return;
            try
            {
                IsBusy = true;
                NombreUsuario = usuario.NombreCorto;
                FotoPerfil = usuario.Url_Foto_Perfil;

                var solicitudes = await _solicitudesService.GetSolicitudAsync($"{_urlBase}/Solicitudes/Usuario/{usuario.UsuarioId}");
                // The newest request by FechaCreacion decides step 3. It is null when the user has
                // no requests.
                var ultima = solicitudes.OrderByDescending(s => s.FechaCreacion).FirstOrDefault();
                var historial = await _pagosService.GetPagosUsuarioAsync($"{_urlBase}/Pagos/Usuario/{usuario.UsuarioId}");
                var pagadas = historial.CuotasPagadas;
                // These shared counts are overwritten on every load.
                _sessionService.CuotasPagadasGlobal = pagadas;
                _sessionService.TotalCuotasGlobal = historial.TotalCuotasPlan;

                // Any code other than "A" or "E", including null, maps to PENDIENTE.
                var estatusDocumentos = usuario.Estatus_Documentos switch
                {
                    "A" => Completado,
                    "E" => EnProceso,
                    _ => Pendiente
                };
                // A request whose Estatus is "A" is COMPLETADO. Any other existing request is EN
                // PROCESO.
                var estatusSolicitud = ultima == null ? Pendiente : ultima.Estatus == "A" ? Completado : EnProceso;
                // A plan with zero instalments never counts as paid, so payments and delivery stay
                // PENDIENTE until a plan exists. Example: 12 of 12 paid gives COMPLETADO; 5 of 12
                // gives EN PROCESO.
                var pagosCompletos = historial.TotalCuotasPlan > 0 && pagadas >= historial.TotalCuotasPlan;
                var estatusPagos = pagosCompletos ? Completado : historial.TotalCuotasPlan > 0 ? EnProceso : Pendiente;

                var lista = new List<PasoDashboard>
                {
                    Paso(1, "Registro", "Tu cuenta está creada.", Completado, "M12,4A4,4 0 0,1 16,8A4,4 0 0,1 12,12A4,4 0 0,1 8,8A4,4 0 0,1 12,4M12,14C16.42,14 20,15.79 20,18V20H4V18C4,15.79 7.58,14 12,14Z"),
                    Paso(2, "Documentos", "Cédula, comprobante de domicilio y de ingresos.", estatusDocumentos, "M14,2H6A2,2 0 0,0 4,4V20A2,2 0 0,0 6,22H18A2,2 0 0,0 20,20V8L14,2M18,20H6V4H13V9H18V20Z"),
                    Paso(3, "Solicitud", ultima == null ? "Elige un plan y solicítalo." : $"{ultima.PlanDto?.Titulo}: {ultima.EstatusDes}", estatusSolicitud, "M19,3H5C3.89,3 3,3.89 3,5V19A2,2 0 0,0 5,21H19A2,2 0 0,0 21,19V5C21,3.89 20.1,3 19,3M19,19H5V5H19V19M17,17H7V15H17V17M17,13H7V11H17V13M17,9H7V7H17V9Z"),
                    Paso(4, "Pagos", "Tus cuotas al día.", estatusPagos, "M20,8H4V6H20M20,18H4V12H20M20,4H4C2.89,4 2,4.89 2,6V18A2,2 0 0,0 4,20H20A2,2 0 0,0 22,18V6C22,4.89 21.1,4 20,4Z"),
                    Paso(5, "Entrega", "Retira tu moto.", pagosCompletos ? Completado : Pendiente, "M5,11L6.5,6.5H17.5L19,11M17.5,16A1.5,1.5 0 0,1 16,14.5A1.5,1.5 0 0,1 17.5,13A1.5,1.5 0 0,1 19,14.5A1.5,1.5 0 0,1 17.5,16M6.5,16A1.5,1.5 0 0,1 5,14.5A1.5,1.5 0 0,1 6.5,13A1.5,1.5 0 0,1 8,14.5A1.5,1.5 0 0,1 6.5,16M18.92,6C18.72,5.42 18.16,5 17.5,5H6.5C5.84,5 5.28,5.42 5.08,6L3,12V20A1,1 0 0,0 4,21H5A1,1 0 0,0 6,20V19H18V20A1,1 0 0,0 19,21H20A1,1 0 0,0 21,20V12L18.92,6Z")
                };

                // Index 3 is the Pagos step; this relies on the order of the list above.
                var pagos = lista[3];
                if (historial.TotalCuotasPlan > 0)
                {
                    pagos.MuestraProgreso = true;
                    pagos.TextoProgreso = $"{pagadas} de {historial.TotalCuotasPlan} cuotas pagadas";
                    // Example: 3 of 12 paid gives the text "3 de 12 cuotas pagadas" and
                    // ProgresoValor 0.25. The cast makes the ratio a double.
                    pagos.ProgresoValor = (double)pagadas / historial.TotalCuotasPlan;
                }

                // Example: with statuses COMPLETADO, COMPLETADO, EN PROCESO, PENDIENTE, PENDIENTE,
                // FindIndex returns 2. Steps 4 and 5 get 0.4, while step 3 stays at 1.0. When
                // every step is COMPLETADO, FindIndex returns -1 and no step is dimmed.
                var primeraSinCompletar = lista.FindIndex(p => p.Estatus != Completado);
                for (var i = 0; i < lista.Count; i++)
                {
                    lista[i].Opacidad = primeraSinCompletar >= 0 && i > primeraSinCompletar ? 0.4 : 1.0;
                }
                // Only the final step is flagged as EsUltimo.
                lista[^1].EsUltimo = true;

                // Assigning a new collection raises a single change for Pasos instead of one
                // change per item.
                Pasos = new ObservableCollection<PasoDashboard>(lista);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Each step's icon is path markup turned into a Geometry by PathGeometryConverter when the
        /// step is created.
        /// </summary>
        private static PasoDashboard Paso(int numero, string titulo, string descripcion, string estatus, string icono) => new()
        {
            Numero = numero,
            Titulo = titulo,
            Descripcion = descripcion,
            Estatus = estatus,
            IconoGeometry = (Geometry)new PathGeometryConverter().ConvertFromInvariantString(icono)
        };
    }
}
