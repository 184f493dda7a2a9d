/*
 * Declares the ways to inform the user: plain, success, error and typed toasts, alerts, custom
 * dialogs, and a confirmation whose answer is returned as a bool. The default button labels are
 * Spanish.
 */
using PELRAFEN.Models;
using PELRAFEN.Utilities.Enums;

namespace PELRAFEN.Services.Alertas
{
    public interface IAlertService
    {
        Task ShowToastAsync(string message, double fontSize = 14);
        Task ShowSuccessAsync(string message);
        Task ShowErrorAsync(string message);
        Task ShowAlertAsync(string title, string message, string cancel = "OK");
        Task<bool> ShowConfirmationAsync(string title, string message, string accept = "Sí", string cancel = "No");
        Task ShowCustomToastAsync(string message, ToastType type);
        Task ShowCustomDialogAsync(string title, string message, string buttonText = "Aceptar");
    }
}
