/*
 * Plain settable record for an administrative rate, holding an id, code, description, decimal
 * value and status, with its text fields empty rather than null by default.
 */
using System;

namespace PELRAFEN.DTOs
{
    public sealed class TasaAdminDto
    {
        public Guid TasaAdminId { get; set; }

        public string Codigo { get; set; } = string.Empty;

        public string Descripcion { get; set; } = string.Empty;
        public decimal Valor { get; set; }
        public string Estatus { get; set; } = string.Empty;
        public DateTime? FechaCreacion { get; set; }
    }
}
