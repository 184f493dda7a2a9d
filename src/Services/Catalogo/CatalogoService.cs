/*
 * Reads plans and plan details through one generic helper, which sends a GET to a URL and returns
 * the envelope's Data. It returns null on a non-success status, a missing Data or an exception.
 * The list methods turn null into an empty list, while the single-plan method passes null on to
 * its caller. This class sets no Authorization header itself.
 */
using Newtonsoft.Json;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;

namespace PELRAFEN.Services.Catalogo
{
    /// <summary>
    /// Reads plans and their products; a failure gives an empty list, or null for a single plan.
    /// </summary>
    public class CatalogoService : ICatalogoService
    {
        private readonly HttpClient _httpClient;

        public CatalogoService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<List<PlanDto>> GetCatalogoAsync(string apiUrl)
        {
            return await LeerAsync<List<PlanDto>>(apiUrl) ?? new List<PlanDto>();
        }

        public async Task<List<CatalogoDetalleDto>> GetCatalogoDetalleAsync(string apiUrl)
        {
            return await LeerAsync<List<CatalogoDetalleDto>>(apiUrl) ?? new List<CatalogoDetalleDto>();
        }

        public Task<PlanDto> GetPlanByIdAsync(string apiUrl)
        {
            return LeerAsync<PlanDto>(apiUrl);
        }

        /// <summary>
        /// T is limited to reference types so that null can stand for every kind of failure.
        /// </summary>
        private async Task<T> LeerAsync<T>(string apiUrl) where T : class
        {
            try
            {
                var response = await _httpClient.GetAsync(apiUrl);
                if (!response.IsSuccessStatusCode) return null;
                var content = await response.Content.ReadAsStringAsync();
                // A body that deserializes to null, such as the text "null", also gives null.
                return JsonConvert.DeserializeObject<HttpResponse<T>>(content)?.Data;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error obteniendo catálogo: {ex.Message}");
                return null;
            }
        }
    }
}
