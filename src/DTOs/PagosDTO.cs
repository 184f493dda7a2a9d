/*
 * Describes payments made against a request and wraps one for sending. Estatus codes become
 * display text and a background color.
 */
using Microsoft.Maui.Graphics;
using System;
using System.Text.Json.Serialization;

namespace PELRAFEN.DTOs
{
    /// <summary>
    /// Representa un registro completo de pago asociado a una solicitud.
    /// </summary>
    public class PagoDto
    {
        public Guid PagoId { get; set; }
        public Guid SolicitudId { get; set; }
        public Guid MetodoPagoId { get; set; }
        public string Referencia { get; set; }
        public decimal Monto { get; set; }
        public DateTime FechaPago { get; set; }
        public string ComprobanteUrl { get; set; }
        public int NumeroCuota { get; set; }
        public string Observaciones { get; set; }
        public DateTime FechaVerificacion { get; set; }
        public string Estatus { get; set; }
        public Guid UsuarioId { get; set; }
        public DateTime FechaCreacion { get; set; }
        public string EstatusTexto
        {
            get
            {
                // The match is exact and case-sensitive, so "a" or null gives "DESCONOCIDO".
                return Estatus switch
                {
                    "A" => "APROBADO",
                    "P" => "PENDIENTE",
                    "R" => "RECHAZADO",
                    _ => "DESCONOCIDO"
                };
            }
        }

        public Color ColorFondoEstatus
        {
            get
            {
                // Uses the same codes as EstatusTexto, and any other value, null included, falls
                // back to gray.
                return Estatus switch
                {
                    "A" => Colors.LightGreen,
                    "P" => Color.FromArgb("#FFD700"), // Dorado
                    "R" => Colors.IndianRed,
                    _ => Colors.Gray
                };
            }
        }
    }

    /// <summary>
    /// Envuelve el DTO de pago dentro de la estructura esperada por el API.
    /// </summary>
    public class CrearPagoRequest
    {
        /// <summary>
        /// This name applies only to System.Text.Json serialization, so the payment is sent under
        /// "pagoDto". The null-forgiving default means the caller must set it before sending.
        /// </summary>
        [JsonPropertyName("pagoDto")]
        public PagoDto PagoDto { get; set; } = null!;
    }
}
