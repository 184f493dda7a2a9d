/*
 * Holds one line of a plan, with a product, its quantity and its status. The marked fields become
 * change-notifying properties, and the line also carries its related products.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace PELRAFEN.DTOs
{
    public partial class CatalogoDetalleDto : ObservableObject
    {
        [ObservableProperty]
        public Guid planDetalleId;
        [ObservableProperty]
        public Guid planId;
        [ObservableProperty]
        public Guid productoId;
        [ObservableProperty]
        public int cantidad;
        [ObservableProperty]
        public Guid usuarioId;
        [ObservableProperty]
        public string estatus;
        [ObservableProperty]
        public DateTime? fechaCreacion;

        /// <summary>
        /// This is a plain auto-property with no initializer, so it starts null and raises no
        /// change notification when a new collection is assigned.
        /// </summary>
        public ICollection<ProductoDTO> ProductosPlanesDetalles { get; set; }



    }
}
