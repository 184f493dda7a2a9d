/*
 * Holds one plan as observable properties, generated from the private fields, so that bound views
 * refresh when a value is set. ImagenPortada, Monto_Total and FrecuenciaDes are computed on each
 * read rather than stored. Only ImagenPortada gets a change notice, and that notice is raised when
 * the Imagenes list is replaced.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable
namespace PELRAFEN.DTOs;
public partial class PlanDto : ObservableObject
{
    [ObservableProperty] private Guid _planId;
    [ObservableProperty] private string _codigo = string.Empty;
    [ObservableProperty] private string _titulo = string.Empty;
    [ObservableProperty] private string _descripcion = string.Empty;
    [ObservableProperty] private string _caracteristicas = string.Empty;
    [ObservableProperty] private int _cuotas;
    [ObservableProperty] private decimal _monto_Cuotas;
    [ObservableProperty] private string _frecuencia = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ImagenPortada))]
    private List<ImagenDto> _imagenes = new();

    /// <summary>
    /// Uses the first image's URL when the list has items and that URL is not blank, and otherwise
    /// falls back to the placeholder file name; an empty list gives "moto_placeholder.png".
    /// </summary>
    public string ImagenPortada =>
         Imagenes != null && Imagenes.Any() && !string.IsNullOrWhiteSpace(Imagenes.First().Imagen_Url)
         ? Imagenes.First().Imagen_Url
         : "moto_placeholder.png";


    [ObservableProperty] private Guid _usuarioId;
    [ObservableProperty] private string? _estatus;
    [ObservableProperty] private DateTime? _fechaCreacion;
    [ObservableProperty] private string? _estatusDes;
    /// <summary>
    /// Installment amount times count, so 12 cuotas of 150.50 gives 1806.00.
    /// </summary>
    public decimal Monto_Total => Monto_Cuotas * Cuotas;
    /// <summary>
    /// Turns a one-letter frequency code into its Spanish label, so "Q" reads as "QUINCENAL", while
    /// any other code is returned unchanged.
    /// </summary>
    public string FrecuenciaDes => Frecuencia switch
    {
        "S" => "SEMANAL",
        "M" => "MENSUAL",
        "Q" => "QUINCENAL",
        "A" => "ANUAL",
        _ => Frecuencia
    };
}

public class ImagenDto
{
    public Guid ImagenId { get; set; }
    public string Imagen_Url { get; set; } = string.Empty;
}
