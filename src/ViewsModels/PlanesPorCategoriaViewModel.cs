/*
 * Shows the plans of a category whose id arrives as a Shell query parameter. Setting CategoriaId
 * triggers the load through the generated change hook, so nothing loads until navigation supplies
 * the id. Titulo only carries the title passed alongside.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.Services.Catalogo;

namespace PELRAFEN.ViewsModels
{
    /// <summary>
    /// The plans of one category.
    /// </summary>
    [QueryProperty(nameof(Titulo), "Titulo")]
    [QueryProperty(nameof(CategoriaId), "CategoriaId")]
    public partial class PlanesPorCategoriaViewModel : ObservableObject
    {
        private readonly ICatalogoService _catalogoService;
        private readonly string _urlBase;

        [ObservableProperty] private string categoriaId;
        [ObservableProperty] private string titulo;
        [ObservableProperty] private ObservableCollection<PlanDto> planes = new();
        [ObservableProperty] private bool isBusy;

        public PlanesPorCategoriaViewModel(ICatalogoService catalogoService, IConfiguration configuration)
        {
            _catalogoService = catalogoService;
            _urlBase = configuration.GetRequiredSection("ApiSettings").Get<ApiConfigurationSetting>().UrlBase;
        }

        /// <summary>
        /// Called by the generated CategoriaId setter only when the value actually changes, so
        /// navigating again with the same id does not reload. Because it is async void, the setter
        /// does not wait for the list.
        /// </summary>
        async partial void OnCategoriaIdChanged(string value)
        {
            // An empty id leaves the previous plans in place.
            if (string.IsNullOrEmpty(value)) return;
            try
            {
                IsBusy = true;
                Planes = new ObservableCollection<PlanDto>(await _catalogoService.GetCatalogoAsync($"{_urlBase}/Planes/Categoria/{value}"));
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        private async Task VerPlan(PlanDto plan)
        {
            // Uses the same detail route and PlanId parameter as the landing screen.
            if (plan != null)
                await Shell.Current.GoToAsync($"CatalogoDetallePage?PlanId={plan.PlanId}");
        }
    }
}
