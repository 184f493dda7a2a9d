/*
 * Referral row for display, with a blank-proof name and a one-letter initial derived from it.
 */
using Microsoft.Maui.Graphics;
using System;

namespace PELRAFEN.DTOs
{
    public class ReferidoUiDto
    {
        public Guid ReferidoId { get; set; }

        private string _nombre;
        public string Nombre
        {
            get => _nombre;
            // Null or whitespace-only input is stored as "Usuario Desconocido", so after any set
            // the name is never blank.
            set => _nombre = string.IsNullOrWhiteSpace(value) ? "Usuario Desconocido" : value;
        }

        public DateTime FechaRegistro { get; set; }
        public string Estatus { get; set; }
        public decimal Recompensa { get; set; }
        public Color ColorEstatus { get; set; }
        /// <summary>
        /// Since the setter replaces blanks, "?" appears only while Nombre was never assigned;
        /// "ana" gives "A".
        /// </summary>
        public string Iniciales
        {
            get
            {
                if (!string.IsNullOrEmpty(Nombre))
                    return Nombre.Substring(0, 1).ToUpper(); 
                return "?";
            }
        }
    }
}
