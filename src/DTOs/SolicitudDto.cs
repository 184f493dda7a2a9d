/*
 * Holds one request record read from JSON, with each field turned into an observable property by
 * the MVVM toolkit so that bindings see changes. Two read-only properties turn the one-letter
 * status code into a display colour and a label.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Maui.Core.Extensions;
using Newtonsoft.Json;

namespace PELRAFEN.DTOs
{
    public partial class SolicitudDto : ObservableObject
    {
        [ObservableProperty]
        [property: JsonProperty("solicitudId")]
        private Guid solicitudId;

        [ObservableProperty]
        [property: JsonProperty("planId")]
        private Guid planId;

        [ObservableProperty]
        [property: JsonProperty("usuarioId")]
        private Guid usuarioId;

        [ObservableProperty]
        [property: JsonProperty("estatus")]
        private string? estatus;

        [ObservableProperty]
        [property: JsonProperty("fechaCreacion")]
        private DateTime? fechaCreacion;

        /// <summary>
        /// The nested plan object is read from the JSON key "plan", not "planDto".
        /// </summary>
        [ObservableProperty]
        [property: JsonProperty("plan")]
        private PlanResponseDto planDto;

        [ObservableProperty]
        [property: JsonProperty("cuotasPagadas")]
        private int cuotasPagadas;

        public Color ColorEstatus
        {
            // The code is upper-cased first, so "a" and "A" both give green. A null status falls
            // through to the light gray default.
            get => Estatus?.ToUpper() switch
            {
                "A" => Colors.Green,
                "R" => Colors.Red,
                "P" => Color.FromArgb("#F9BD0B"),
                "E" => Colors.DodgerBlue,
                "N" => Colors.Gray,
                _ => Colors.LightGray
            };
        }

        public string EstatusDes
        {
            // Unlike the colour, this matches exact case only. An unknown code such as "x" is
            // shown as it is, and a null status gives null.
            get => Estatus switch
            {
                "N" => "NUEVA",
                "P" => "PENDIENTE",
                "E" => "EN_REVISION",
                "A" => "APROBADA",
                "R" => "RECHAZADA",
                _ => Estatus
            };
        }
    }

}
