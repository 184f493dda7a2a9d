/*
 * Referral entry for display, whose colour, icon and gain flag are all derived from the Estatus
 * text, so setting that one value drives every computed member.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Graphics;
using System;

namespace PELRAFEN.DTOs
{
    public partial class ReferidoDto : ObservableObject
    {
        public string Nombre_Referido { get; set; }
        public DateTime FechaCreacion { get; set; }
        public string Estatus { get; set; }
        public decimal Recompensa { get; set; }


        // Propiedades calculadas para la vista (UI)
        public Color ColorFondoEstatus => ColorEstatus.WithAlpha(0.15f);

        /// <summary>
        /// Reads the full-strength status colour, not the faded background, and picks black text
        /// above half luminosity, white otherwise.
        /// </summary>
        public Color ColorTextoSegunFondo => ColorEstatus.GetLuminosity() > 0.5 ? Colors.Black : Colors.White;

        /// <summary>
        /// Only the exact uppercase strings match; null, lowercase or any other status falls
        /// through to amber.
        /// </summary>
        public Color ColorEstatus => Estatus switch
        {
            "APROBADO" => Colors.Green,
            "RECHAZADO" => Colors.Red,
            _ => Color.FromArgb("#F9BD0B")
        };

        public string Icono => Estatus switch
        {
            "APROBADO" => "money_icon.png",
            "RECHAZADO" => "close_circle.png",
            _ => "clock_icon.png"
        };
        /// <summary>
        /// Case-sensitive, so "aprobado" counts as not a gain.
        /// </summary>
        public bool EsGanancia => Estatus == "APROBADO";
    }
}
