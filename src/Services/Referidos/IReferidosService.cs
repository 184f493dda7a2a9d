/*
 * Declares fetching the referral entries shown in the UI. The method takes no parameters.
 */
using PELRAFEN.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Referidos
{
   public interface IReferidosService
    {
        Task<List<ReferidoUiDto>> ObtenerReferidosAsync();
    }
}
