/*
 * Covers the signed-in home area: the dashboard with its steps and progress, the bottom tabs, the
 * notification bell and the side menu. Each test starts a new app, signs in as the default client
 * and reads the screen text. API calls made on behalf of a user create changes no screen makes,
 * such as a new application or a notification marked read elsewhere, and the test then checks how
 * the app picks them up, by pull-to-refresh, push or resume.
 */
namespace PELRAFEN.Tests;

public class PrincipalTests
{
    [Fact]
    public async Task ElTableroSaludaMuestraLosPasosYSeActualizaAlDeslizar()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        // Two of twelve paid is 16.7 percent, shown rounded to 17 on the progress bar.
        var pantalla = await telefono.EsperarAsync("2 de 12 cuotas pagadas");
        Assert.Contains("Ana López!", pantalla);
        Assert.Matches(@"Documentos\s+.*\s+EN PROCESO", pantalla);
        Assert.Contains("Bera SBR 2025: APROBADA", pantalla);
        Assert.Contains("(progreso 17 %)", pantalla);

        // A new client without an application must see the application step pending, with its
        // hint.
        await Telefonos.CrearClienteAsync("pedro@correo.example", "Pedro2026");
        await telefono.ReiniciarAsync();
        await telefono.IngresarAsync("pedro@correo.example", "Pedro2026");
        pantalla = await telefono.EsperarAsync("Elige un plan y solicítalo.");
        Assert.Matches(@"Solicitud\s+Elige un plan y solicítalo.\s+PENDIENTE", pantalla);

        // The application is created through the API as that client, so pulling to refresh must
        // show the plan with status NUEVA and the step in progress.
        await Telefonos.EnviarAsync("/Solicitudes", new { SolicitudDto = new { PlanId = "a0000000-0000-0000-0000-000000000002" } },
            "pedro@correo.example", "Pedro2026");
        await telefono.JalarAsync();
        pantalla = await telefono.EsperarAsync("Empire Horse 150: NUEVA");
        Assert.Matches(@"Empire Horse 150: NUEVA\s+EN PROCESO", pantalla);
    }

    [Fact]
    public async Task LasPestanasCambianEntreInicioHistorialSoportePerfilYElSorteo()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();

        await telefono.TocarAsync("Historial");
        var pantalla = await telefono.EsperarAsync("HISTORIAL DE PAGOS");
        Assert.Contains("Ref. 990011", pantalla);
        // The [\s\S]* pattern lets the quota label and its status sit on different lines of the
        // history.
        Assert.Matches(@"Cuota 3[\s\S]*PENDIENTE", pantalla);
        Assert.Matches(@"Cuota 1[\s\S]*APROBADO", pantalla);

        await telefono.TocarAsync("Soporte");
        pantalla = await telefono.EsperarAsync("Instagram @pelrafen");
        // A social entry on the support tab must open its link outside the app.
        await telefono.TocarAsync("Instagram @pelrafen");
        await telefono.EsperarAsync("[abre] https://instagram.com/pelrafen");

        await telefono.TocarAsync("Perfil");
        await telefono.EsperarAsync("Sistema de Referidos");

        await telefono.TocarAsync("Inicio");
        await telefono.EsperarAsync("TU RUTA A LA MOTO");

        // The draw button opens a page carrying the live stream address.
        await telefono.TocarAsync("SORTEO");
        pantalla = await telefono.EsperarAsync("Sorteo en Vivo");
        Assert.Contains("https://youtube.com/@pelrafen/live", pantalla);
    }

    [Fact]
    public async Task LaCampanaCuentaLasNoLeidasSeRefrescaConPushOAlVolverYAbreLasNotificaciones()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        Assert.Contains("🔔 2", await telefono.MirarAsync());

        // The unread notifications are marked read through the API, outside the app, one at a
        // time.
        var notificaciones = await Telefonos.ConsultarAsync("/Notificacion/GetByUsuarioId?usuarioId={id}");
        var noLeidas = notificaciones.EnumerateArray().Where(n => !n.GetProperty("esLeida").GetBoolean())
            .Select(n => n.GetProperty("notificacionId").GetGuid()).ToList();

        // The bell must refresh on a push after the first change and on resume after the second,
        // going from 2 to 1 to 0; indexing [0] and [1] relies on the two unread items the bell
        // showed.
        await Telefonos.EnviarAsync("/Notificacion/MarcarLeida", new { NotificacionId = noLeidas[0] });
        await telefono.PushAsync("Sorteo|Hoy a las 7 pm");
        await telefono.EsperarAsync("🔔 1");

        await Telefonos.EnviarAsync("/Notificacion/MarcarLeida", new { NotificacionId = noLeidas[1] });
        await telefono.ReanudarAsync();
        await telefono.EsperarAsync("🔔 0");

        // Even at zero the bell opens the list, where read items remain.
        await telefono.TocarAsync("🔔 0");
        var pantalla = await telefono.EsperarAsync("Notificaciones");
        Assert.Contains("Pago verificado", pantalla);
    }

    [Fact]
    public async Task ElMenuLateralAbreSusPaginasYWhatsApp()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();

        // Each side-menu entry must open a page with the expected heading, and going back to the
        // dashboard each time lets the next pass open the menu from the same place.
        foreach (var (opcion, titulo) in new[] { ("Financiamiento", "Financiamiento"), ("Pagos", "Mis cuotas"), ("Documentos", "Documentos"), ("Referidos", "Referidos") })
        {
            await telefono.MenuAsync();
            await telefono.TocarAsync(opcion);
            await telefono.EsperarAsync($"══ {titulo} ══");
            await telefono.AtrasAsync();
            await telefono.EsperarAsync("TU RUTA A LA MOTO");
        }

        await telefono.MenuAsync();
        // The WhatsApp entry opens a chat link with a prefilled greeting.
        await telefono.TocarAsync("Escríbenos por WhatsApp");
        await telefono.EsperarAsync("[abre] https://wa.me/580000000000?text=Hola%2C%20necesito%20informaci%C3%B3n.");
    }
}
