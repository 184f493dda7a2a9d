/*
 * Describes one instalment for display, deriving whether it can be paid, its colour, icon and
 * opacity from the Estatus string. Changes to Estatus also notify bindings of those four derived
 * values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Graphics;
using System;

namespace PELRAFEN.DTOs
{
    public partial class CuotaDto : ObservableObject
    {
        // El Source Generator creará la propiedad pública 'Estatus'
        // y ejecutará los métodos de notificación automáticamente
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(PuedePagar))]
        [NotifyPropertyChangedFor(nameof(ColorPrincipal))] 
        [NotifyPropertyChangedFor(nameof(IconoLogro))]     
        [NotifyPropertyChangedFor(nameof(Opacidad))] 
        private string estatus;
        /// <summary>
        /// Plain auto-properties, so setting these raises no change notification.
        /// </summary>
        public int NumeroCuota { get; set; }
        public decimal Monto { get; set; }
        public DateTime FechaVencimiento { get; set; }

        // --- Propiedades calculadas ---
        public bool PuedePagar => Estatus == "PENDIENTE";
        /// <summary>
        /// Matching is case-sensitive, and any other value, including null, falls to gray like
        /// FUTURA.
        /// </summary>
        public Color ColorPrincipal => Estatus switch
        {
            "PAGADA" => Color.FromArgb("#4CAF50"), // Verde
            "PENDIENTE" => Color.FromArgb("#F9BD0B"), // Amarillo
            "FUTURA" => Colors.Gray,
            _ => Colors.Gray
        };

        /// <summary>
        /// Unknown statuses show the same lock icon as FUTURA.
        /// </summary>
        public string IconoLogro => Estatus switch
        {
            "PAGADA" => "check_circle.png",
            "PENDIENTE" => "wallet.png",
            "FUTURA" => "lock.png",
            _ => "lock.png"
        };

        /// <summary>
        /// Only FUTURA dims to 0.6; PAGADA and PENDIENTE stay fully opaque.
        /// </summary>
        public double Opacidad => Estatus == "FUTURA" ? 0.6 : 1.0;
    }
}
