/*
 * Holds one user's profile and account data as bindable state; CommunityToolkit generates a
 * change-notifying property from each [ObservableProperty] field, and two read-only properties
 * build display names from Nombres and Apellidos.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Linq;

namespace PELRAFEN.DTOs
{
    public partial class UsuarioDTO : ObservableObject
    {
        [ObservableProperty]
        public Guid? idUsuario;

        [ObservableProperty]
        public string nacionalidad;

        [ObservableProperty]
        public int codigo;

        [ObservableProperty]
        public string nombres;

        [ObservableProperty]
        public string apellidos;

        [ObservableProperty]
        public string iniciales;

        [ObservableProperty]
        public string genero;

        [ObservableProperty]
        public string correo_Electronico;

        [ObservableProperty]
        public string telefono;

        [ObservableProperty]
        public string direccion;

        [ObservableProperty]
        public DateTime? fecha_Nacimiento;

        [ObservableProperty]
        public string nombre_Usuario;

        [ObservableProperty]
        public string estatus_Contrasenia;

        [ObservableProperty]
        public int? intentos;

        [ObservableProperty]
        public DateTime? fecha_Contrasenia;

        [ObservableProperty]
        public Guid? usuarioId;

        [ObservableProperty]
        public string estatus;

        [ObservableProperty]
        public string url_Foto_Perfil;

        [ObservableProperty]
        public DateTime? fecha_Creacion;

        /// <summary>
        /// Joins both names with one space, and a null part adds nothing, so Nombres "Ana" with
        /// null Apellidos gives "Ana ".
        /// </summary>
        public string NombreCompleto
        {
            get => Nombres + " " + Apellidos;
        }

        public string NombreCorto
        {
            // Keeps only the first space-separated word of each part, so "Ana María" and "López
            // Ruiz" give "Ana López"; a null part becomes empty through the ?. chain.
            get => Nombres?.Split(' ')?.FirstOrDefault() + " " + Apellidos?.Split(' ')?.FirstOrDefault();
        }
    }
}
