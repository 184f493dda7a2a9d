/*
 * Holds one category as read from or written to JSON, with bindable properties. Generated
 * properties carry camelCase JSON names, and UI-only members are kept out of the JSON.
 */
using System;
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PELRAFEN.DTOs
{
    public partial class CategoriaDto : ObservableObject
    {
        /// <summary>
        /// The property: target puts the JsonProperty attribute on the generated CategoriaId
        /// property, not on the private field.
        /// </summary>
        [ObservableProperty][property: JsonProperty("categoriaId")] private Guid _categoriaId;
        /// <summary>
        /// Nombre reads Titulo and is not serialized, but the generated Titulo setter notifies only
        /// for Titulo.
        /// </summary>
        [JsonIgnore]
        public string Nombre => Titulo;

        [ObservableProperty][property: JsonProperty("usuarioId")] private Guid _usuarioId;
        [ObservableProperty][property: JsonProperty("fechaCreacion")] private DateTime _fechaCreacion;

        /// <summary>
        /// Empty-string defaults keep these strings non-null unless JSON sets them to null.
        /// </summary>
        [ObservableProperty][property: JsonProperty("codigo")] private string _codigo = string.Empty;
        [ObservableProperty][property: JsonProperty("titulo")] private string _titulo = string.Empty;
        [ObservableProperty][property: JsonProperty("descripcion")] private string _descripcion = string.Empty;
        [ObservableProperty][property: JsonProperty("imagen")] private string _imagen = string.Empty;
        [ObservableProperty][property: JsonProperty("estatus")] private string _estatus = string.Empty;
        [ObservableProperty][property: JsonProperty("estatusDes")] private string _estatusDes = string.Empty;

        /// <summary>
        /// IsSelected holds selection state and is left out of the JSON.
        /// </summary>
        [property: JsonIgnore]
        [ObservableProperty] private bool _isSelected;

        /// <summary>
        /// Newtonsoft.Json uses a public parameterless constructor when one exists, then fills the
        /// properties.
        /// </summary>
        public CategoriaDto() { }

        // Si quieres construirla rápido con solo título/estado:
        public CategoriaDto(string titulo, bool isSelected = false)
        {
            Titulo = titulo;
            IsSelected = isSelected;
        }
    }
}
