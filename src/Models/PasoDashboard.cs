using Microsoft.Maui.Controls.Shapes;

namespace PELRAFEN.Models
{
    /// <summary>
    /// One step of "TU RUTA A LA MOTO" on the dashboard.
    /// </summary>
    public class PasoDashboard
    {
        public int Numero { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public string Estatus { get; set; }
        public double Opacidad { get; set; } = 1.0;
        public Geometry IconoGeometry { get; set; }
        public bool EsUltimo { get; set; }
        public bool MuestraProgreso { get; set; }
        public string TextoProgreso { get; set; }
        public double ProgresoValor { get; set; }
    }
}
