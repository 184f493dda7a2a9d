using Newtonsoft.Json;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;

namespace PELRAFEN.Services.Productos
{
    /// <summary>
    /// Reads the featured products; any failure gives an empty list.
    /// </summary>
    public class ProductosService : IProdutosService
    {
        private readonly HttpClient _httpClient;

        public ProductosService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Gives an empty list on a failure status, a missing Data or an exception, never null.
        /// </summary>
        public async Task<List<CatalogoDTO>> GetCatalogoAync(string apiUrl)
        {
            try
            {
                var response = await _httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<HttpResponse<List<CatalogoDTO>>>(content);
                    // Data is returned as received, with no filtering done here.
                    if (result?.Data != null) return result.Data;
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The caller cannot tell a failure from an empty
                // catalog.
                Console.WriteLine($"Error obteniendo productos: {ex.Message}");
            }
            return new List<CatalogoDTO>();
        }
    }
}
