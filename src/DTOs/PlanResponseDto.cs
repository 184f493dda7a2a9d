/*
 * Observable plan shape for reading JSON with Newtonsoft.Json, with the same derived Monto_Total
 * and FrecuenciaDes as PlanDto. The two Guid ids are bound to camel-case JSON names and parsed
 * through GuidValueConverter.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using PELRAFEN.Services;
using System;

namespace PELRAFEN.DTOs;

public partial class PlanResponseDto : ObservableObject
{
    /// <summary>
    /// The property: prefix places these JSON attributes on the generated PlanId property instead
    /// of on the field.
    /// </summary>
    [property: JsonProperty("planId")]
    [property: JsonConverter(typeof(GuidValueConverter))]
    [ObservableProperty] private Guid planId;
     public decimal Monto_Total => Monto_Cuotas * Cuotas;

    public string FrecuenciaDes => Frecuencia switch
    {
        "S" => "SEMANAL",
        "M" => "MENSUAL",
        "Q" => "QUINCENAL",
        "A" => "ANUAL",
        _ => Frecuencia
    };
    [ObservableProperty] public string codigo;
    [ObservableProperty] public string titulo;
    [ObservableProperty] public string descripcion;
    [ObservableProperty] public string caracteristicas;
    [ObservableProperty] public int cuotas;
    [ObservableProperty] public decimal monto_Cuotas;
    [ObservableProperty] public string frecuencia;

    /// <summary>
    /// Starts as the placeholder file name, so a plan keeps that image unless a value is assigned.
    /// </summary>
    [ObservableProperty] public string imagenUrl = "moto_placeholder.png";

    [property: JsonProperty("usuarioId")]
    [property: JsonConverter(typeof(GuidValueConverter))]
    [ObservableProperty] private Guid usuarioId;
    [ObservableProperty] public string estatus;
    [ObservableProperty] public DateTime? fechaCreacion;
    [ObservableProperty] public string estatusDes;
}
