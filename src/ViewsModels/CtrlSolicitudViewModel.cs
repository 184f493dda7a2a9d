using CommunityToolkit.Mvvm.ComponentModel;
using PELRAFEN.DTOs;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The "Solicitud en Curso" card: the plan, the date it was sent and its status.
    /// </summary>
    public partial class CtrlSolicitudViewModel : ObservableObject
    {
        [ObservableProperty] private string titulo;
        [ObservableProperty] private string fechaEnvio;
        [ObservableProperty] private string estatusDes;
        [ObservableProperty] private Color colorEstatus = Colors.LightGray;

        public void Cargar(SolicitudDto solicitud)
        {
            Titulo = solicitud.PlanDto?.Titulo;
            FechaEnvio = $"📅 Enviada: {solicitud.FechaCreacion:dd MMM yyyy}";
            EstatusDes = solicitud.EstatusDes;
            ColorEstatus = solicitud.ColorEstatus;
        }
    }
}
