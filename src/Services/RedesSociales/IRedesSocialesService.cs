/*
 * Declares reading all social network entries, or one entry looked up by name. Neither method
 * takes a URL.
 */
using PELRAFEN.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PELRAFEN.Services.RedesSociales
{
    public interface IRedesSocialesService
    {
        Task<List<RedSocialDTO>> GetRedesSocialesAsync();
        Task<RedSocialDTO> GetRedSocialByNombreAsync(string nombre);
    }
}
