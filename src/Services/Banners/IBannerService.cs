/*
 * Declares fetching the list of banners from a URL that the caller supplies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PELRAFEN.DTOs;

namespace PELRAFEN.Services.Banners
{
    public interface IBannerService
    {
        Task<List<BannerDTO>> GetBannersAsync(string apiUrl);
    }
}
