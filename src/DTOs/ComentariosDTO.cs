/*
 * Holds one comment and its 1–5 style rating for binding. Each [ObservableProperty] field gets a
 * generated property that raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using PELRAFEN.DTOs;
namespace PELRAFEN.DTOs
{
    public partial class ComentariosDTO : ObservableObject
    {
        [ObservableProperty]
        public Guid comentarioId;

        [ObservableProperty]
        public string descripcion;

        [ObservableProperty]
        public int valoracion;

        [ObservableProperty]
        public Guid id_Usuario;

        [ObservableProperty]
        public string estatus;

        [ObservableProperty]
        public DateTime fecha_Creacion;

        /// <summary>
        /// The author's user data, nested alongside the id_Usuario key.
        /// </summary>
        [ObservableProperty]
        public UsuarioDTO usuario;



    }

}
