/*
 * Plain product record whose EstatusDes turns the one-letter Estatus code into a Spanish label.
 */
using PELRAFEN.Utilities.Enums;
using System;

#nullable enable
namespace PELRAFEN.DTOs;

public class ProductoDTO
{
    public Guid ProductoId { get; set; }
    public Guid? SubcategoriaId { get; set; }
    public string? Codigo { get; set; }
    public string? Titulo { get; set; }
    public string? Descripcion { get; set; }
    public int Cantidad { get; set; }
    public decimal Precio { get; set; }
    public int PermiteDescuento { get; set; }
    public string? ImagenUrl { get; set; }
    public Guid UsuarioId { get; set; }
    /// <summary>
    /// A new instance starts with the status code "A", taken from the name of the enum member.
    /// </summary>
    public string Estatus { get; set; } = EstatusCode.A.ToString();
    public string EstatusDes
    {
        get
        {
            // "X" gives "PROTEGIDO", while an unlisted code is returned as it is.
            return Estatus switch
            {
                "A" => "ACTIVO",
                "I" => "INACTIVO",
                "X" => "PROTEGIDO",
                "N" => "NUEVO",
                _ => Estatus,
            };
        }
    }
    /// <summary>
    /// Defaults to the local clock time at construction.
    /// </summary>
    public DateTime? FechaCreacion { get; set; } = DateTime.Now;
}
