/*
 * Holds the signed-in user's profile and session token, read from JSON by Newtonsoft.Json through
 * the attributes on the generated properties. Each private field becomes a public property that
 * raises change notifications, so bound views update when it is set. The paid-instalments count
 * starts from a value stored on the device, and the two name properties are built on demand from
 * the name fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;

namespace PELRAFEN.DTOs
{
    public partial class LoginResponseDTO : ObservableObject
    {
        /// <summary>
        /// The attribute placed on the generated property maps its JSON key, so "usuarioId" fills
        /// UsuarioId.
        /// </summary>
        [ObservableProperty][property: JsonProperty("usuarioId")] private Guid usuarioId;
        [ObservableProperty][property: JsonProperty("codigo")] private int? codigo;
        [ObservableProperty][property: JsonProperty("nombres")] private string? nombres;
        [ObservableProperty][property: JsonProperty("apellidos")] private string? apellidos;
        [ObservableProperty][property: JsonProperty("correo_Electronico")] private string correo_Electronico;
        [ObservableProperty][property: JsonProperty("telefono")] private string telefono;
        [ObservableProperty][property: JsonProperty("direccion")] private string direccion;
        [ObservableProperty][property: JsonProperty("nacionalidad")] private string nacionalidad;
        [ObservableProperty][property: JsonProperty("iniciales")] private string iniciales;
        [ObservableProperty][property: JsonProperty("genero")] private string genero;
        [ObservableProperty][property: JsonProperty("fecha_Nacimiento")] private DateTime fecha_Nacimiento;
        [ObservableProperty][property: JsonProperty("nombre_Usuario")] private string nombre_Usuario;
        [ObservableProperty][property: JsonProperty("token")] private string? token;
        [ObservableProperty][property: JsonProperty("estatus_Documentos")] private string estatus_Documentos;
        [ObservableProperty][property: JsonProperty("url_Foto_Perfil")] private string url_Foto_Perfil;
        [ObservableProperty][property: JsonProperty("codigo_Referido")] private string codigo_Referido;

        /// <summary>
        /// The constructor reads "CtasPgs" from device preferences, defaulting to 0, and JSON that
        /// has "cuotasPagadas" then overwrites it.
        /// </summary>
        [ObservableProperty]
        [property: JsonProperty("cuotasPagadas")]
        private int cuotasPagadas = Preferences.Get("CtasPgs", 0);
        public string NombreCompleto
        {
            // A null part joins as an empty string, so a null Apellidos gives "Ana ".
            get { return Nombres + " " + Apellidos; }
        }
        public string NombreCorto
        {
            // Takes the first word of each part, so "Ana María" and "López Ruiz" give "Ana López".
            get { return Nombres?.Split(' ')[0] + " " + (Apellidos?.Split(' ')[0]) ?? ""; }
        }
    }
}
