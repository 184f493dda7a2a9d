/*
 * Checks that a freshly started app, before anyone signs in, opens on the catalog landing screen
 * with its sign-up option and a featured model.
 */
namespace PELRAFEN.Tests;

public class InicioTests
{
    [Fact]
    public async Task LaAppAbreEnLaPortada()
    {
        await using var telefono = await Telefonos.EncenderAsync();

        var pantalla = await telefono.EsperarAsync("Catálogo Destacado");

        Assert.Contains("Crear cuenta", pantalla);
        Assert.Contains("Bera SBR 2025", pantalla);
    }
}
