using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// The last instalment an approved payment covers; a payment may cover several at once.
        /// </summary>
        public int CuotasPagadas => Pagos.Where(p => p.Estatus == "A").Select(p => p.NumeroCuota).DefaultIfEmpty(0).Max();
    }
}
