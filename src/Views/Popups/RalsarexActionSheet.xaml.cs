/*
 * Popup showing an uppercased title that closes with "Camara", "Archivo" or "Cancelar" as its
 * result, depending on which handler fires.
 */
using CommunityToolkit.Maui.Views;

namespace PELRAFEN.Views.Popups;

public partial class RalsarexActionSheet : Popup
{
    public RalsarexActionSheet(string titulo)
    {
        InitializeComponent();
        LblTitulo.Text = titulo.ToUpper();
    }

    /// <summary>
    /// The string passed to Close is what the caller gets back as the popup result.
    /// </summary>
    private void OnCamaraClicked(object sender, EventArgs e) => Close("Camara");
    private void OnArchivoClicked(object sender, EventArgs e) => Close("Archivo");
    private void OnCancelarClicked(object sender, EventArgs e) => Close("Cancelar");
}
