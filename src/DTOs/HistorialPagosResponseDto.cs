using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;

namespace PELRAFEN.DTOs
{
    public class HistorialPagosResponseDto
    {
        public int TotalCuotasPlan { get; set; }
        /// <summary>
        /// Starts empty rather than null; TotalCuotasPlan is set independently and need not equal
        /// Pagos.Count.
        /// </summary>
        public List<PagoDto> Pagos { get; set; } = new();
    }
}
