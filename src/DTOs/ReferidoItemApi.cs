/*
 * Plain data shape for one referral, pairing its Guid and name with the owning user's Guid and
 * name.
 */
using System;

namespace PELRAFEN.DTOs
{
    public class ReferidoItemApi
    {
        public Guid ReferidoId { get; set; }
        public string Nombre_Referido { get; set; }
        public Guid UsuarioId { get; set; }
        public string Nombre_Usuario { get; set; }
        public string Estatus { get; set; }
        public DateTime FechaCreacion { get;  set; } 
    }
}
