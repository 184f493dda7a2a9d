using PELRAFEN.Utilities.Enums;

namespace PELRAFEN.Models
{
    /// <summary>
    /// One uploaded document of the user; Estatus holds an EstatusCodeDocumentos letter.
    /// </summary>
    public class Documento
    {
        public Guid Id { get; set; }
        public Tipo_Documento Tipo { get; set; }
        public Guid UsuarioId { get; set; }
        public string Estatus { get; set; }
        public string FileName { get; set; }
        public string Url { get; set; }
        public DateTime? FechaCreacion { get; set; }
    }
}
