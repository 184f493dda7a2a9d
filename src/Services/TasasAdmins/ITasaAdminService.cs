/*
 * Declares reading the active TasaAdminDto, wrapped in the project's HttpResponse result type.
 */
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using System.Threading.Tasks;

namespace PELRAFEN.Services.TasasAdmins
{
    public interface ITasaAdminService
    {
        Task<HttpResponse<TasaAdminDto>> GetTasaAdminActivaAsync();
    }

}
