/*
 * Exercises the profile area while signed in as the default client: theme choice, data and photo
 * edits, password change, notifications, referrals and documents. Each test starts a new app on a
 * fresh data folder and follows what the screen text shows, while API reads confirm what was
 * stored. Numero reads the bracketed number a control carries in the screen dump, so a test can
 * target a selector or one of several buttons with the same label.
 */
using System.Text.RegularExpressions;

namespace PELRAFEN.Tests;

public class PerfilTests
{
    [Fact]
    public async Task ElPerfilMuestraAlClienteYElTemaElegidoSigueTrasReiniciar()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.TocarAsync("Perfil");
        var pantalla = await telefono.EsperarAsync("Sistema de Referidos");
        Assert.Contains("Ana María López Díaz", pantalla);
        // The profile must show the signed-in e-mail.
        Assert.Contains(Telefonos.Cliente, pantalla);

        // The selector is addressed by its bracketed number, and choosing entry 2 must set the
        // application theme to dark at once.
        await telefono.ElegirAsync(Numero(pantalla, "(selector) Selecciona un tema"), 2);
        Assert.Equal(AppTheme.Dark, Application.Current!.UserAppTheme);

        // Restarting checks that the choice was persisted: the theme is dark again before anyone
        // signs in, and the selector shows it after sign-in.
        await telefono.ReiniciarAsync();
        Assert.Equal(AppTheme.Dark, Application.Current!.UserAppTheme);
        await telefono.IngresarAsync();
        await telefono.TocarAsync("Perfil");
        await telefono.EsperarAsync("Selecciona un tema: Modo Oscuro");
    }

    [Fact]
    public async Task LaConfiguracionGuardaDatosYFotoYCierraLaSesion()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.TocarAsync("Perfil");
        await telefono.TocarAsync("Configuración de Perfil");
        await telefono.EsperarAsync("Guardar cambios");

        // Clearing the first names and saving must raise the required-field alert; splitting the
        // alert into lines checks that the message is a whole line, period included.
        await telefono.EscribirAsync("Nombres", "");
        await telefono.TocarAsync("Guardar cambios");
        var alerta = await telefono.EsperarAsync("Nombres y apellidos son obligatorios");
        Assert.Contains("Nombres y apellidos son obligatorios.", alerta.Split(Environment.NewLine));
        await telefono.TocarAsync("OK");

        // A valid save is then checked against the API profile, not only against the screen.
        await telefono.EscribirAsync("Nombres", "Anabel");
        await telefono.EscribirAsync("Dirección", "Calle 5, Maracay");
        await telefono.TocarAsync("Guardar cambios");
        await telefono.EsperarAsync("Tus datos fueron actualizados");
        await telefono.TocarAsync("OK");
        var perfil = await Telefonos.ConsultarAsync("/Usuarios/usu/{id}");
        Assert.Equal("Anabel", perfil.GetProperty("nombres").GetString());
        Assert.Equal("Calle 5, Maracay", perfil.GetProperty("direccion").GetString());

        // Changing the photo uploads the picked file, and the screen must then show an image
        // pointing at the URL the API stored.
        await telefono.TocarAsync("Cambiar foto");
        await telefono.ResponderAsync(Telefonos.Archivo("yo.png"));
        await telefono.EsperarAsync("[toast] Foto actualizada");
        perfil = await Telefonos.ConsultarAsync("/Usuarios/usu/{id}");
        var foto = perfil.GetProperty("url_Foto_Perfil").GetString()!;
        Assert.Contains($"(imagen) {foto}", await telefono.MirarAsync());

        // Back on the profile, the full name must reflect the edited first name.
        await telefono.AtrasAsync();
        Assert.Contains("Anabel López Díaz", await telefono.EsperarAsync("Sistema de Referidos"));

        // After a restart, fingerprint sign-in must greet with the updated name, and logging out
        // from settings returns to the signed-out catalog.
        await telefono.ReiniciarAsync();
        await telefono.TocarAsync("Ingresar");
        await telefono.TocarAsync("Ingresar con huella");
        await telefono.TocarAsync("Huella correcta");
        await telefono.EsperarAsync("Anabel López!");
        await telefono.TocarAsync("Perfil");
        await telefono.EsperarAsync("Anabel López Díaz");

        await telefono.TocarAsync("Configuración de Perfil");
        await telefono.TocarAsync("Cerrar sesión");
        await telefono.EsperarAsync("Catálogo Destacado");
    }

    [Fact]
    public async Task CambiarLaClaveSigueLasReglasRechazaLaActualErradaYLuegoIngresa()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.TocarAsync("Perfil");
        await telefono.TocarAsync("Cambiar Contraseña");
        await telefono.EsperarAsync("CAMBIAR CONTRASEÑA");
        // Each password rule's text turns green when the rule is met and stays gray otherwise.
        const string verde = "#4CAF50", gris = "#808080";

        // "nueva" has 5 characters and no digit, so both rules stay gray; "nuevaclave7" has 11
        // characters and the digit 7, so both turn green while the match rule waits for the repeat
        // field.
        await telefono.EscribirAsync("Mínimo 8 caracteres", "nueva");
        Assert.Equal(gris, await telefono.ColorDelTextoAsync("Mínimo 8 caracteres"));
        Assert.Equal(gris, await telefono.ColorDelTextoAsync("Al menos un número"));
        await telefono.EscribirAsync("Mínimo 8 caracteres", "nuevaclave7");
        Assert.Equal(verde, await telefono.ColorDelTextoAsync("Mínimo 8 caracteres"));
        Assert.Equal(verde, await telefono.ColorDelTextoAsync("Al menos un número"));
        Assert.Equal(gris, await telefono.ColorDelTextoAsync("Las contraseñas coinciden"));
        await telefono.EscribirAsync("Repite la nueva contraseña", "nuevaclave7");
        Assert.Equal(verde, await telefono.ColorDelTextoAsync("Las contraseñas coinciden"));

        // A wrong current password must be refused even though the new pair passes every rule;
        // with the right one the change succeeds and returns to the profile.
        await telefono.EscribirAsync("Tu contraseña actual", "no-es-esta");
        await telefono.TocarAsync("ACTUALIZAR CLAVE");
        await telefono.EsperarAsync("La contraseña actual no es correcta");
        await telefono.TocarAsync("OK");

        await telefono.EscribirAsync("Tu contraseña actual", Telefonos.ClaveCliente);
        await telefono.TocarAsync("ACTUALIZAR CLAVE");
        await telefono.EsperarAsync("Tu contraseña fue actualizada");
        await telefono.TocarAsync("OK");
        await telefono.EsperarAsync("Sistema de Referidos");

        // Signing in after a restart with the new password, which waits for the dashboard, shows
        // that the new password is the one now accepted.
        await telefono.ReiniciarAsync();
        await telefono.IngresarAsync(Telefonos.Cliente, "nuevaclave7");
    }

    [Fact]
    public async Task TocarUnaNotificacionLaMarcaLeidaYBajaLaCampana()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        // The bell label carries the unread count, and tapping it opens the list where the two
        // unread items carry the new marker.
        await telefono.TocarAsync("🔔 2");
        var pantalla = await telefono.EsperarAsync("Solicitud aprobada");
        Assert.Equal(2, Regex.Matches(pantalla, "● Nueva").Count);

        // Tapping one item marks it read, leaving one marker, and the item still shows its title
        // and body text.
        await telefono.TocarAsync("Pago verificado");
        pantalla = await telefono.MirarAsync();
        Assert.Single(Regex.Matches(pantalla, "● Nueva"));
        Assert.Matches(@"Pago verificado\s+Tu pago de la cuota 2 fue aprobado.\s+\S+ \S+\s+\[", pantalla);

        // Going back must lower the bell count to 1.
        await telefono.AtrasAsync();
        await telefono.EsperarAsync("🔔 1");
    }

    [Fact]
    public async Task LosReferidosMuestranSuEstadoElTotalYLaInvitacion()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.TocarAsync("Perfil");
        await telefono.TocarAsync("Sistema de Referidos");
        var pantalla = await telefono.EsperarAsync("Total ganado");
        // The total counts only the approved referral: 50,00 from the approved one plus 0,00 from
        // the pending one.
        Assert.Contains("Total ganado: $ 50,00", pantalla);
        Assert.Contains("Tu código: ANA123", pantalla);
        Assert.Matches(@"Luis Pérez\s+20/09/2026\s+APROBADO\s+\$ 50,00", pantalla);
        Assert.Matches(@"Carla Gómez\s+05/11/2026\s+PENDIENTE\s+\$ 0,00", pantalla);

        // Sharing must pass the invitation text with the client's code and the matching invite
        // link.
        await telefono.TocarAsync("Compartir invitación");
        await telefono.EsperarAsync("[comparte] Invita a un amigo: Financia tu moto con PELRAFEN usando mi código ANA123 https://app.example/invite/ANA123");
    }

    [Fact]
    public async Task LosDocumentosMuestranSuEstadoSeSubenYSinConexionSeVenGuardados()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.MenuAsync();
        await telefono.TocarAsync("Documentos");
        var pantalla = await telefono.EsperarAsync("COMPROBANTE INGRESOS");
        Assert.Matches(@"CEDULA IDENTIDAD\s+APROBADO", pantalla);
        Assert.Matches(@"COMPROBANTE DOMICILIO\s+EN_REVISION", pantalla);
        Assert.Matches(@"COMPROBANTE INGRESOS\s+PENDIENTE", pantalla);

        // Several documents have an upload button, so Numero starts its search after the
        // income-proof heading to pick that document's button.
        await telefono.TocarAsync(Numero(pantalla, "(botón) Subir", despuesDe: "COMPROBANTE INGRESOS"));
        await telefono.TocarAsync("Seleccionar Archivo");
        await telefono.ResponderAsync(Telefonos.Archivo("recibo.pdf"));
        // After the upload, the status must change to review on screen, and the API file list must
        // hold the file by its name.
        await telefono.EsperarAsync("[toast] Documento enviado a revisión");
        pantalla = await telefono.MirarAsync();
        Assert.Matches(@"COMPROBANTE INGRESOS\s+EN_REVISION", pantalla);
        var documentos = await Telefonos.ConsultarAsync("/Files/GetFilesByUser");
        Assert.Contains(documentos.EnumerateArray(), d => d.GetProperty("fileName").GetString() == "recibo.pdf");

        // Going offline and reopening the page must show the saved copy, which already includes
        // the status set by the upload.
        await telefono.AtrasAsync();
        await telefono.ConexionAsync(false);
        await telefono.MenuAsync();
        await telefono.TocarAsync("Documentos");
        pantalla = await telefono.EsperarAsync("Sin conexión. Mostrando datos guardados.");
        Assert.Matches(@"COMPROBANTE INGRESOS\s+EN_REVISION", pantalla);
        Assert.Matches(@"CEDULA IDENTIDAD\s+APROBADO", pantalla);
    }

    /// <summary>
    /// Finds the first line containing texto, searching from the first occurrence of despuesDe or
    /// else from the start, and returns the number inside its [n] brackets; for example, a line
    /// "(botón) Subir [ 7]" yields 7. If no line matches, First throws; a line without brackets
    /// makes int.Parse fail on the empty group; and a despuesDe absent from the text gives -1,
    /// which the slice rejects.
    /// </summary>
    private static int Numero(string pantalla, string texto, string? despuesDe = null)
    {
        var desde = despuesDe == null ? 0 : pantalla.IndexOf(despuesDe, StringComparison.Ordinal);
        var linea = pantalla[desde..].Split('\n').First(l => l.Contains(texto));
        return int.Parse(Regex.Match(linea, @"\[\s*(\d+)\]").Groups[1].Value);
    }
}
