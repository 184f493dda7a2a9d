/*
 * Declares posting registration data to a given URL and reports only success or failure.
 */
using PELRAFEN.DTOs;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace PELRAFEN.Services.Register
{
    public interface IRegisterService
    {
       Task<bool> RegisterAsync(RegisterDTO registerDTO, string apiUrl);
    }
}
