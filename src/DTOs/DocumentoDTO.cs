using CommunityToolkit.Mvvm.ComponentModel;
using PELRAFEN.Utilities.Enums;

namespace PELRAFEN.DTOs
{
    /// <summary>
    /// One row of the documents screen: a document type and the status of its uploaded file.
    /// </summary>
    public class DocumentoDTO
    {
        public Guid Id { get; set; }
        public Tipo_Documento Tipo { get; set; }
        public string Nombre { get; set; }
        public string Estatus { get; set; }
        public string FileName { get; set; }
    }

}
