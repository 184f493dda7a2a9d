/*
 * Declares the payment operations: listing payment methods, getting one method's details,
 * reporting a payment, fetching a user's payment history and uploading a receipt file.
 */
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using System.Collections.ObjectModel;

public interface IPagosService
{
    Task<ObservableCollection<TipoPagoDto>> GetMetodosPagoAsync(string url);
    Task<TipoPagoDetalleDto> GetDetallePagoAsync(string url);
    Task<bool> ReportarPagoAsync(CrearPagoRequest pagoRequest);
    Task<HistorialPagosResponseDto> GetPagosUsuarioAsync(string url);
    Task<PELRAFEN.HttpResponse.HttpResponse<string>> UploadComprobanteAsync(FileResult file);
}
