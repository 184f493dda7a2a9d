using System;

namespace PELRAFEN.DTOs;

/// <summary>
/// One picture of a plan; Imagen_Url defaults to empty rather than null.
/// </summary>
public class ImagenDto
{
    public Guid ImagenId { get; set; }
    public string Imagen_Url { get; set; } = string.Empty;
}
