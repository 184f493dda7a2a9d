/*
 * Holds one image record linked to a plan and a user, with generated observable properties for
 * binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace PELRAFEN.DTOs
{
    public partial class ImagenDTO : ObservableObject
    {

        [ObservableProperty]
        public Guid imagenId;

        [ObservableProperty]
        public Guid planId;

        [ObservableProperty]
        public Guid usuarioId;

        /// <summary>
        /// Starts as a bundled placeholder file name until a real URL is assigned.
        /// </summary>
        [ObservableProperty]
        public string? imagen_Url = "moto_placeholder.png";

        [ObservableProperty]
        public string estatus;

        [ObservableProperty]
        public DateTime? fecha_Creacion;
    }

}
