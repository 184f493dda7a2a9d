/*
 * Holds one catalog entry for data binding. The toolkit source generator turns each marked field
 * into a property that raises change notifications, so id becomes Id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace PELRAFEN.DTOs
{
    public partial class CatalogoDTO : ObservableObject
    {
        [ObservableProperty]
        public Guid id;
        [ObservableProperty]
        public Guid subcategoriaId;
        [ObservableProperty]
        public string codigo;
        [ObservableProperty]
        public string titulo;
        [ObservableProperty]
        public string descripcion;
        /// <summary>
        /// Price is a decimal, so amounts keep exact base-10 values with no binary rounding.
        /// </summary>
        [ObservableProperty]
        public decimal precio;
        [ObservableProperty]
        public string imagenUrl;
        [ObservableProperty]
        public string estatusDes;




    }
}
