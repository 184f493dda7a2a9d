/*
 * Sends a GET for the categories that have active plans and returns the Data list of the
 * HttpResponse envelope. A non-success status, a null Data and an exception all give an empty
 * list, and only the exception is written to the console.
 */
using Newtonsoft.Json;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;

namespace PELRAFEN.Services.Categorias
{
    /// <summary>
    /// Reads the categories that have active plans; any failure gives an empty list.
    /// </summary>
    public class CategoriaService : ICategoriaService
    {
        private readonly HttpClient _httpClient;

        public CategoriaService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<IReadOnlyList<CategoriaDto>> GetCategoriasConPlanesActivosAsync(string apiUrl)
        {
            try
            {
                var response = await _httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<HttpResponse<List<CategoriaDto>>>(content);
                    // An envelope without Data falls through to the empty list, the same as an
                    // error does.
                    if (result?.Data != null) return result.Data;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error obteniendo categorías: {ex.Message}");
            }
            return new List<CategoriaDto>();
        }
    }
}
