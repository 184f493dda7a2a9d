/*
 * Declares catalog reads against caller-supplied URLs: all plans, catalog detail entries and a
 * single plan. The single-plan method takes only a URL, so the plan's identity must travel in that
 * URL.
 */
using PELRAFEN.DTOs;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Catalogo
{
    public interface ICatalogoService
    {
        Task<List<PlanDto>> GetCatalogoAsync(string apiUrl);
        Task<List<CatalogoDetalleDto>> GetCatalogoDetalleAsync(string apiUrl);
        Task<PlanDto> GetPlanByIdAsync(string apiUrl);
    }
}
