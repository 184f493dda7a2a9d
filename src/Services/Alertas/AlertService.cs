/*
 * Shows the app's messages to the user in three ways: short toasts through the toolkit, alert and
 * confirmation dialogs on the Shell's page, and a popup built from MensajePopup. The success and
 * error helpers are alerts with a fixed title, and the custom toast is a plain toast with an emoji
 * chosen by type put in front.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using PELRAFEN.Utilities.Enums;
using PELRAFEN.Views;

namespace PELRAFEN.Services.Alertas
{
    /// <summary>
    /// Toasts through the toolkit, alerts through the Shell's page, the custom dialog through
    /// MensajePopup.
    /// </summary>
    public class AlertService : IAlertService
    {
        public Task ShowToastAsync(string message, double fontSize = 14)
        {
            return Toast.Make(message, ToastDuration.Short, fontSize).Show();
        }

        public Task ShowSuccessAsync(string message) => ShowAlertAsync("Éxito", message);

        public Task ShowErrorAsync(string message) => ShowAlertAsync("Error", message);

        public Task ShowAlertAsync(string title, string message, string cancel = "OK")
        {
            return Shell.Current.DisplayAlert(title, message, cancel);
        }

        public Task<bool> ShowConfirmationAsync(string title, string message, string accept = "Sí", string cancel = "No")
        {
            // Resolves true when the user taps the accept text and false when the user taps the
            // cancel text.
            return Shell.Current.DisplayAlert(title, message, accept, cancel);
        }

        public Task ShowCustomToastAsync(string message, ToastType type)
        {
            // Any ToastType other than Success, Error or Warning gets the information icon; e.g.
            // Warning with "Falta tu cédula" shows "⚠️ Falta tu cédula" at the default size 14.
            var icono = type switch
            {
                ToastType.Success => "✅",
                ToastType.Error => "❌",
                ToastType.Warning => "⚠️",
                _ => "ℹ️"
            };
            return ShowToastAsync($"{icono} {message}");
        }

        public async Task ShowCustomDialogAsync(string title, string message, string buttonText = "Aceptar")
        {
            var popup = new MensajePopup(title, message, buttonText);
            // The popup opens over the page that is current when this is called, and awaiting it
            // waits until the popup is closed.
            await Shell.Current.CurrentPage.ShowPopupAsync(popup);
        }
    }
}
