/*
 * Builds the visitor's home screen from five lists: banners, categories with active plans, the
 * product catalog, top plans and comments. One loader serves both construction and
 * pull-to-refresh. With internet, it fetches all five lists from the API, shows them and then
 * writes each one to the local cache under a fixed key. Without internet, it reads the same keys
 * back and uses an empty list where the cache gives null. Errors are only written to the console,
 * so the screen keeps whatever it showed before. The other commands only navigate through Shell
 * routes.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Banners;
using PELRAFEN.Services.Catalogo;
using PELRAFEN.Services.Categorias;
using PELRAFEN.Services.Comentarios;
using PELRAFEN.Services.Local;
using PELRAFEN.Services.Productos;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The visitor's landing screen. Online, every list is saved to the local cache; offline, the
    /// saved lists are shown with the notice.
    /// </summary>
    public partial class LandingViewModel : ObservableObject
    {
        private readonly IBannerService _bannerService;
        private readonly ICategoriaService _categoriaService;
        private readonly IProdutosService _productosService;
        private readonly ICatalogoService _catalogoService;
        private readonly IComentariosService _comentariosService;
        private readonly ILocalCacheService _cacheService;
        private readonly IConnectivity _connectivity;
        private readonly string _urlBase;

        [ObservableProperty] private ObservableCollection<BannerDTO> banners = new();
        [ObservableProperty] private int position;
        [ObservableProperty] private ObservableCollection<CategoriaDto> categorias = new();
        [ObservableProperty] private ObservableCollection<CatalogoDTO> catalogo = new();
        [ObservableProperty] private ObservableCollection<PlanDto> topPlanes = new();
        [ObservableProperty] private ObservableCollection<ComentariosDTO> comentarios = new();
        /// <summary>
        /// True when the last load found no internet access. It is set before the branch, so it is
        /// also updated on a refresh.
        /// </summary>
        [ObservableProperty] private bool isOffline;
        [ObservableProperty] private bool isRefreshing;

        public LandingViewModel(IBannerService bannerService, ICategoriaService categoriaService, IProdutosService productosService,
            ICatalogoService catalogoService, IComentariosService comentariosService, ILocalCacheService cacheService,
            IConnectivity connectivity, IConfiguration configuration)
        {
            _bannerService = bannerService;
            _categoriaService = categoriaService;
            _productosService = productosService;
            _catalogoService = catalogoService;
            _comentariosService = comentariosService;
            _cacheService = cacheService;
            _connectivity = connectivity;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;

            // Not awaited, so the lists stay empty until the cache or the API answers.
            _ = CargarDatosAsync();
        }

        [RelayCommand]
        private async Task Refreshing()
        {
            await CargarDatosAsync();
            IsRefreshing = false;
        }

        private async Task CargarDatosAsync()
        {
            try
            {
                // Any NetworkAccess value other than Internet counts as offline, including
                // ConstrainedInternet, Local, None and Unknown.
                IsOffline = _connectivity.NetworkAccess != NetworkAccess.Internet;
                if (IsOffline)
                {
                    // These keys must match the ones written below. A null result from the cache
                    // becomes an empty list, so the bound properties never receive null.
                    Banners = new(await _cacheService.ObtenerCacheAsync<List<BannerDTO>>("landing_banners") ?? new());
                    Categorias = new(await _cacheService.ObtenerCacheAsync<List<CategoriaDto>>("landing_categorias") ?? new());
                    Catalogo = new(await _cacheService.ObtenerCacheAsync<List<CatalogoDTO>>("landing_catalogo") ?? new());
                    TopPlanes = new(await _cacheService.ObtenerCacheAsync<List<PlanDto>>("landing_top") ?? new());
                    Comentarios = new(await _cacheService.ObtenerCacheAsync<List<ComentariosDTO>>("landing_comentarios") ?? new());
                    // Returns before any network call, so the cache is not rewritten with its own
                    // contents.
                    return;
                }

                var banners = await _bannerService.GetBannersAsync($"{_urlBase}/Banners");
                // ToList gives one concrete list, and that same list is both shown and cached.
                var categorias = (await _categoriaService.GetCategoriasConPlanesActivosAsync($"{_urlBase}/Categorias/ConPlanesActivos")).ToList();
                var catalogo = await _productosService.GetCatalogoAync($"{_urlBase}/Productos");
                var top = await _catalogoService.GetCatalogoAsync($"{_urlBase}/Planes/Top");
                // Only the comments call is null-checked. A null result becomes an empty list,
                // which is shown and also cached.
                var comentarios = (await _comentariosService.GetComentariosAsync($"{_urlBase}/Comentarios"))?.ToList() ?? new();

                // The screen changes only after all five requests succeed. If any request throws,
                // no list is replaced and nothing is cached.
                Banners = new(banners);
                Categorias = new(categorias);
                Catalogo = new(catalogo);
                TopPlanes = new(top);
                Comentarios = new(comentarios);

                // Saving comes after display, so a failure while saving still leaves the fresh
                // lists on screen, though the keys after the failing one are not updated.
                await _cacheService.GuardarCacheAsync("landing_banners", banners);
                await _cacheService.GuardarCacheAsync("landing_categorias", categorias);
                await _cacheService.GuardarCacheAsync("landing_catalogo", catalogo);
                await _cacheService.GuardarCacheAsync("landing_top", top);
                await _cacheService.GuardarCacheAsync("landing_comentarios", comentarios);
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so a caller such as the refresh command continues
                // normally and clears its spinner.
                Console.WriteLine($"Error cargando la portada: {ex.Message}");
            }
        }

        /// <summary>
        /// The // prefix makes this an absolute route to the login page, while RegisterPage below
        /// is pushed as a relative route.
        /// </summary>
        [RelayCommand]
        private Task ExecuteLogin() => Shell.Current.GoToAsync("//LoginNewPage");

        [RelayCommand]
        private Task ExecuteRegister() => Shell.Current.GoToAsync("RegisterPage");

        [RelayCommand]
        private async Task BannerSeleccionado(BannerDTO banner)
        {
            // A banner with no PlanId, or with an empty Guid, does nothing when tapped.
            if (banner?.PlanId is Guid planId && planId != Guid.Empty)
                await Shell.Current.GoToAsync($"CatalogoDetallePage?PlanId={planId}");
        }

        [RelayCommand]
        private async Task VerPlan(PlanDto plan)
        {
            if (plan != null)
                await Shell.Current.GoToAsync($"CatalogoDetallePage?PlanId={plan.PlanId}");
        }

        [RelayCommand]
        private async Task SeleccionarCategoria(CategoriaDto categoria)
        {
            if (categoria != null)
                await Shell.Current.GoToAsync($"PlanesPorCategoriaPage?CategoriaId={categoria.CategoriaId}&Titulo={Uri.EscapeDataString(categoria.Titulo ?? string.Empty)}");
        }
    }
}
