/*
 * Shows a popup with a title, a message and an accept button, plus a cancel button only when its
 * text is given, and closes with true on accept or false on cancel.
 */
using CommunityToolkit.Maui.Views;

namespace PELRAFEN.Views;

public partial class MensajePopup : Popup
{
    public MensajePopup(string titulo, string mensaje, string textoBotonPositivo = "Aceptar", string textoBotonNegativo = null)
    {
        InitializeComponent();
        
        TituloLabel.Text = titulo;
        MensajeLabel.Text = mensaje;
        btnAceptar.Text = textoBotonPositivo;

        // Null or empty cancel text hides the cancel button, leaving accept as the only choice.
        if (!string.IsNullOrEmpty(textoBotonNegativo))
        {
            btnCancelar.Text = textoBotonNegativo;
            btnCancelar.IsVisible = true;
        }
        else
        {
            btnCancelar.IsVisible = false;
        }
    }

    void OnAcceptClicked(object sender, EventArgs e) => Close(true);
    void OnCancelClicked(object sender, EventArgs e) => Close(false);
}
