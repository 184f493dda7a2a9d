/*
 * Exercise the catalogue screens end to end on a simulated phone: each test powers one on with
 * Telefonos.EncenderAsync, then drives it with taps, pull-to-refresh and connection changes, and
 * checks the text that MirarAsync or EsperarAsync returns. The await using disposes each phone
 * when its test ends. Two tests also reach the server directly, either to read requests back or to
 * end a session, so they can check what the app did.
 */
namespace PELRAFEN.Tests;

public class CatalogoTests
{
    [Fact]
    public async Task LaPortadaMuestraLoQueSirveLaApiYSinConexionLoGuardado()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        // Waiting for the testimonials heading lets the home screen fill before any assertion
        // reads it; the offline notice must be absent while the API answers.
        var pantalla = await telefono.EsperarAsync("Lo que dicen nuestros clientes");
        Assert.Contains("Estrena tu Bera SBR en cuotas quincenales", pantalla);
        Assert.Contains("Motos de Trabajo", pantalla);
        Assert.Contains("Casco certificado", pantalla);
        Assert.Contains("Cuota $ 60,00", pantalla);
        Assert.Contains("Me entregaron la moto en dos semanas", pantalla);
        Assert.DoesNotContain("Scooters", pantalla);
        Assert.DoesNotContain("no tienes conexión", pantalla);

        // With the connection off, a pull to refresh shows the offline notice yet keeps the
        // product and testimonial already shown, so the home content survives without the API.
        await telefono.ConexionAsync(false);
        await telefono.JalarAsync();
        pantalla = await telefono.EsperarAsync("no tienes conexión");
        Assert.Contains("Casco certificado", pantalla);
        Assert.Contains("Luis Pérez", pantalla);

        // Reconnecting and pulling again must clear the notice; MirarAsync reads the screen as it
        // stands instead of waiting for a text.
        await telefono.ConexionAsync(true);
        await telefono.JalarAsync();
        pantalla = await telefono.MirarAsync();
        Assert.DoesNotContain("no tienes conexión", pantalla);
    }

    [Fact]
    public async Task UnaCategoriaListaSusPlanesYUnPlanMuestraSuDetalle()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.EsperarAsync("Motos Urbanas");

        // The plan list is filtered by category: Empire Horse 150 belongs to Motos de Trabajo, so
        // it must not show under Motos Urbanas.
        await telefono.TocarAsync("Motos Urbanas");
        var pantalla = await telefono.EsperarAsync("Suzuki GN 125");
        Assert.Contains("Bera SBR 2025", pantalla);
        Assert.DoesNotContain("Empire Horse 150", pantalla);

        await telefono.TocarAsync("Suzuki GN 125");
        pantalla = await telefono.EsperarAsync("INCLUYE");
        Assert.Contains("52 cuotas de $ 25,00 SEMANAL", pantalla);
        Assert.Contains("https://img.pelrafen.example/gn-1.jpg", pantalla);
        Assert.Contains("$ 1.250,00", pantalla);
    }

    [Fact]
    public async Task UnBannerConPlanLlevaAlDetalle()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.EsperarAsync("Estrena tu Bera SBR");

        // A banner with no plan leaves the home screen in place, while the Bera SBR banner opens
        // that plan's detail.
        await telefono.TocarAsync("Sorteo en vivo cada viernes");
        Assert.Contains("Catálogo Destacado", await telefono.MirarAsync());

        await telefono.TocarAsync("Estrena tu Bera SBR");
        var pantalla = await telefono.EsperarAsync("INCLUYE");
        Assert.Contains("12 cuotas de $ 95,00 QUINCENAL", pantalla);
        Assert.Contains("Moto Bera SBR 2025", pantalla);
        Assert.Contains("https://img.pelrafen.example/sbr-2.jpg", pantalla);
    }

    [Fact]
    public async Task SolicitarUnPlanPideIngresarYLuegoCreaLaSolicitud()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.EsperarAsync("Empire Horse 150");
        await telefono.TocarAsync("Empire Horse 150");
        await telefono.EsperarAsync("INCLUYE");

        // Without a session, requesting a plan sends the user to log in. After login the app lands
        // on its home route, not on the plan, so the test goes back through the Financiamiento
        // menu and requests the plan again.
        await telefono.TocarAsync("Solicitar este plan");
        await telefono.EsperarAsync("Ingresa con tu cuenta para solicitar este plan");
        await telefono.TocarAsync("OK");
        await telefono.EsperarAsync("Ingresa a tu cuenta");

        await telefono.EscribirAsync("Correo electrónico", Telefonos.Cliente);
        await telefono.EscribirAsync("Contraseña", Telefonos.ClaveCliente);
        await telefono.TocarAsync("Ingresar");
        await telefono.EsperarAsync("TU RUTA A LA MOTO");

        await telefono.MenuAsync();
        await telefono.TocarAsync("Financiamiento");
        await telefono.EsperarAsync("SOLICITAR UN NUEVO PLAN");
        await telefono.TocarAsync("Motos de Trabajo");
        await telefono.TocarAsync("Empire Horse 150");
        await telefono.EsperarAsync("INCLUYE");
        await telefono.TocarAsync("Solicitar este plan");
        await telefono.EsperarAsync("Tu solicitud del plan Empire Horse 150 fue enviada");

        // The request must exist on the server, tied to the plan's title and carrying status N.
        var solicitudes = await Telefonos.ConsultarAsync("/Solicitudes/Usuario/{id}");
        Assert.Contains(solicitudes.EnumerateArray(), s => s.GetProperty("plan").GetProperty("titulo").GetString() == "Empire Horse 150"
            && s.GetProperty("estatus").GetString() == "N");
    }

    [Fact]
    public async Task UnaSesionVencidaAlSolicitarDevuelveALaPortada()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.IngresarAsync();
        await telefono.MenuAsync();
        await telefono.TocarAsync("Financiamiento");
        await telefono.TocarAsync("Motos Urbanas");
        await telefono.TocarAsync("Suzuki GN 125");
        await telefono.EsperarAsync("INCLUYE");

        // Logging the user out directly on the API ends the session without the app knowing, so
        // the phone's next request meets an expired session and returns to the catalogue home.
        var usuario = await Telefonos.ConsultarAsync("/Usuarios/usu/{id}");
        using (var http = new HttpClient())
            await http.PostAsync($"{PELRAFEN.Api.ApiServer.UrlBase()}/Login/Logout",
                System.Net.Http.Json.JsonContent.Create(new { IdUsuario = usuario.GetProperty("usuarioId").GetGuid() }));

        await telefono.TocarAsync("Solicitar este plan");
        await telefono.EsperarAsync("Tu sesión venció");
        await telefono.TocarAsync("OK");
        await telefono.EsperarAsync("Catálogo Destacado");
    }
}
