/*
 * Exercise account flows on a simulated phone: invitation links, registration, password creation
 * and reset, login by password, Google and fingerprint, and logout. Each test powers on its own
 * phone, acts through taps, typing and deep links, and checks the screen text. Correo.UltimoPara
 * reads back the link or code last mailed to an address, or null when none was sent.
 * Telefonos.ConsultarAsync checks the server's records. Telefonos.Cliente and ClaveCliente are an
 * account the tests can log into from the start.
 */
using PELRAFEN.Api;

namespace PELRAFEN.Tests;

public class CuentaTests
{
    [Fact]
    public async Task RegistroConInvitacionCreaLaContrasenaDelEnlaceEIngresa()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.EsperarAsync("Crear cuenta");
        // Opening the invite link applies the referral code before registration starts, and the
        // register form then shows ANA123 instead of the code field.
        await telefono.EnlaceAsync("https://app.example/invite/ANA123");
        await telefono.EsperarAsync("El código de referido ANA123 se ha aplicado");
        await telefono.TocarAsync("Excelente");

        await telefono.TocarAsync("Crear cuenta");
        var pantalla = await telefono.EsperarAsync("Registrarme");
        Assert.Contains("ANA123", pantalla);
        Assert.DoesNotContain("Código de referido", pantalla);

        await telefono.EscribirAsync("Nombres", "Carlos");
        await telefono.EscribirAsync("Apellidos", "Rivas");
        // With only the names filled in, validation stops the form and no mail goes out, so
        // UltimoPara stays null for that address.
        await telefono.TocarAsync("Registrarme");
        await telefono.EsperarAsync("Completa nombres, apellidos");
        await telefono.TocarAsync("OK");
        Assert.Null(Correo.UltimoPara("carlos@correo.example"));

        await telefono.EscribirAsync("Correo electrónico", "carlos@correo.example");
        // Tapping V and then E leaves E selected, and 0424 replaces 0414. The profile later reads
        // nacionalidad E and telefono 0424 + 5556677 = 04245556677.
        await telefono.TocarAsync("V");
        await telefono.TocarAsync("E");
        await telefono.EscribirAsync("Cédula", "84123456");
        await telefono.TocarAsync("0414");
        await telefono.TocarAsync("0424");
        await telefono.EscribirAsync("Teléfono", "5556677");
        await telefono.TocarAsync("Ver términos y condiciones");
        await telefono.TocarAsync("Acepto");
        await telefono.TocarAsync("Registrarme");
        await telefono.EsperarAsync("Te enviamos a carlos@correo.example un enlace");
        await telefono.TocarAsync("OK");
        await telefono.EsperarAsync("Ingresa a tu cuenta");

        // The registration mail carries a setpassword link with a token. Opening it as a deep link
        // reaches the password form, and the password set there then works for login.
        var enlace = Correo.UltimoPara("carlos@correo.example")!;
        Assert.StartsWith("pelrafen://setpassword?token=", enlace);
        await telefono.EnlaceAsync(enlace);
        await telefono.EsperarAsync("Crea la contraseña de tu cuenta");
        await telefono.EscribirAsync("Nueva contraseña", "Carlos2026");
        await telefono.EscribirAsync("Confirmar contraseña", "Carlos2026");
        await telefono.TocarAsync("Guardar contraseña");
        await telefono.EsperarAsync("Tu contraseña fue creada");
        await telefono.TocarAsync("OK");

        await telefono.EscribirAsync("Correo electrónico", "carlos@correo.example");
        await telefono.EscribirAsync("Contraseña", "Carlos2026");
        await telefono.TocarAsync("Ingresar");
        pantalla = await telefono.EsperarAsync("TU RUTA A LA MOTO");
        Assert.Contains("Carlos Rivas!", pantalla);

        // The profile is read with the new account's credentials. The referral list, read without
        // them, must contain Carlos Rivas, which ties the ANA123 invite to the new account.
        var perfil = await Telefonos.ConsultarAsync("/Usuarios/usu/{id}", "carlos@correo.example", "Carlos2026");
        Assert.Equal("E", perfil.GetProperty("nacionalidad").GetString());
        Assert.Equal("04245556677", perfil.GetProperty("telefono").GetString());
        var referidos = await Telefonos.ConsultarAsync("/Referidos?usuarioId={id}");
        Assert.Contains(referidos.EnumerateArray(), r => r.GetProperty("nombre_Referido").GetString() == "Carlos Rivas");
    }

    [Fact]
    public async Task UnCorreoYaRegistradoNoSeRegistraDeNuevo()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.TocarAsync("Crear cuenta");
        await telefono.EscribirAsync("Nombres", "Ana");
        await telefono.EscribirAsync("Apellidos", "Otra");
        await telefono.EscribirAsync("Correo electrónico", Telefonos.Cliente);
        await telefono.EscribirAsync("Cédula", "30111222");
        await telefono.EscribirAsync("Teléfono", "1112233");
        await telefono.TocarAsync("Registrarme");
        await telefono.EsperarAsync("No se pudo completar el registro");
        await telefono.TocarAsync("OK");
        Assert.Contains("Registrarme", await telefono.MirarAsync());
        // Replacing null lets the check run even when no mail was ever sent to that address; in
        // either case no password link may exist for it.
        Assert.DoesNotContain("setpassword", Correo.UltimoPara(Telefonos.Cliente) ?? string.Empty);
    }

    [Fact]
    public async Task UnEnlaceDeContrasenaInventadoSeRechaza()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.EsperarAsync("Crear cuenta");
        // The mismatch is reported before the invented token is tried. Once both fields match, the
        // server rejects the token and the form stays open.
        await telefono.EnlaceAsync("pelrafen://setpassword?token=INVENTADO");
        await telefono.EsperarAsync("Crea la contraseña de tu cuenta");
        await telefono.EscribirAsync("Nueva contraseña", "Clave2026");
        await telefono.EscribirAsync("Confirmar contraseña", "Clave2027");
        await telefono.TocarAsync("Guardar contraseña");
        await telefono.EsperarAsync("Las contraseñas no coinciden");
        await telefono.TocarAsync("OK");

        await telefono.EscribirAsync("Confirmar contraseña", "Clave2026");
        await telefono.TocarAsync("Guardar contraseña");
        await telefono.EsperarAsync("El enlace no es válido o ya fue usado");
        await telefono.TocarAsync("OK");
        Assert.Contains("Crea la contraseña de tu cuenta", await telefono.MirarAsync());
    }

    [Fact]
    public async Task IngresarConClaveErradaOVaciaMuestraElErrorYSeQueda()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        // Each missing or wrong field gets its own message, in order: empty email, then empty
        // password, then wrong password. The login screen remains after each one.
        await telefono.TocarAsync("Ingresar");
        await telefono.EsperarAsync("Ingresa a tu cuenta");

        await telefono.TocarAsync("Ingresar");
        await telefono.EsperarAsync("El correo electrónico no puede ser vacío");
        await telefono.TocarAsync("OK");

        await telefono.EscribirAsync("Correo electrónico", Telefonos.Cliente);
        await telefono.TocarAsync("Ingresar");
        await telefono.EsperarAsync("La contraseña no puede ser vacía");
        await telefono.TocarAsync("OK");

        await telefono.EscribirAsync("Contraseña", "otra-clave");
        await telefono.TocarAsync("Ingresar");
        await telefono.EsperarAsync("Correo o contraseña incorrectos");
        await telefono.TocarAsync("OK");
        Assert.Contains("Ingresa a tu cuenta", await telefono.MirarAsync());
    }

    [Fact]
    public async Task GoogleRegistraUnaCuentaNuevaEIngresaUnaConocida()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.TocarAsync("Crear cuenta");
        await telefono.EscribirAsync("Código de referido", "ANA123");
        await telefono.TocarAsync("Registrarme con Google");
        // An empty answer to the first Google prompt leaves the registration form on screen.
        await telefono.ResponderAsync("");
        Assert.Contains("Registrarme", await telefono.MirarAsync());

        await telefono.TocarAsync("Registrarme con Google");
        // The Google email and name create a new account under the referral code typed above, so
        // Marta Ochoa appears among the referrals.
        await telefono.ResponderAsync("marta@gmail.example");
        await telefono.ResponderAsync("Marta Ochoa");
        await telefono.EsperarAsync("Marta Ochoa!");
        var referidos = await Telefonos.ConsultarAsync("/Referidos?usuarioId={id}");
        Assert.Contains(referidos.EnumerateArray(), r => r.GetProperty("nombre_Referido").GetString() == "Marta Ochoa");

        // For an account that already exists, the greeting shows the stored name Ana López, not
        // the name Ana typed into the prompt.
        await telefono.ReiniciarAsync();
        await telefono.TocarAsync("Ingresar");
        await telefono.TocarAsync("Ingresar con Google");
        await telefono.ResponderAsync(Telefonos.Cliente);
        await telefono.ResponderAsync("Ana");
        await telefono.EsperarAsync("Ana López!");
    }

    [Fact]
    public async Task TrasReiniciarLaHuellaIngresaYUnaHuellaAjenaNo()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        // The fingerprint option is absent before any login on this phone. It appears after a
        // password login and a restart, when the login screen also shows the saved email.
        Assert.DoesNotContain("Ingresar con huella", await TocarIngresar(telefono));
        await telefono.EscribirAsync("Correo electrónico", Telefonos.Cliente);
        await telefono.EscribirAsync("Contraseña", Telefonos.ClaveCliente);
        await telefono.TocarAsync("Ingresar");
        await telefono.EsperarAsync("TU RUTA A LA MOTO");

        await telefono.ReiniciarAsync();
        var pantalla = await TocarIngresar(telefono);
        Assert.Contains($"Correo electrónico: {Telefonos.Cliente}", pantalla);

        // Huella incorrecta and Huella correcta answer the fingerprint scan: a failed scan shows
        // an error, and a matching one logs the user in.
        await telefono.TocarAsync("Ingresar con huella");
        await telefono.TocarAsync("Huella incorrecta");
        await telefono.EsperarAsync("No se pudo verificar tu huella");
        await telefono.TocarAsync("OK");

        await telefono.TocarAsync("Ingresar con huella");
        await telefono.TocarAsync("Huella correcta");
        await telefono.EsperarAsync("Ana López!");

        await telefono.TocarAsync("Perfil");
        await telefono.TocarAsync("Configuración de Perfil");
        // Logging out from the profile removes the fingerprint option from the login screen again.
        await telefono.TocarAsync("Cerrar sesión");
        await telefono.EsperarAsync("Catálogo Destacado");
        Assert.DoesNotContain("Ingresar con huella", await TocarIngresar(telefono));
    }

    /// <summary>
    /// Taps Ingresar and returns the login screen's text once its heading appears.
    /// </summary>
    private static async Task<string> TocarIngresar(PELRAFEN.Device.Telefono telefono)
    {
        await telefono.TocarAsync("Ingresar");
        return await telefono.EsperarAsync("Ingresa a tu cuenta");
    }

    [Fact]
    public async Task RecuperarConElCodigoEnviadoCambiaLaClaveYUnCodigoErradoNo()
    {
        await using var telefono = await Telefonos.EncenderAsync();
        await telefono.TocarAsync("Ingresar");
        await telefono.TocarAsync("¿Olvidaste tu contraseña?");
        await telefono.EscribirAsync("Correo electrónico", Telefonos.Cliente);
        await telefono.TocarAsync("Enviar código");
        await telefono.EsperarAsync("te enviamos un código");
        await telefono.TocarAsync("OK");
        var codigo = Correo.UltimoPara(Telefonos.Cliente)!;
        // The recovery code is six digits. The wrong code is picked so it can never equal the real
        // one: 111111 if the real code is 000000, otherwise 000000.
        Assert.Matches("^[0-9]{6}$", codigo);

        await telefono.EscribirAsync("Código", codigo == "000000" ? "111111" : "000000");
        await telefono.EscribirAsync("Nueva contraseña", "Nueva2026");
        await telefono.TocarAsync("Restablecer contraseña");
        await telefono.EsperarAsync("El código no es válido");
        await telefono.TocarAsync("OK");

        // The new password is not typed again, so the field keeps it after the failed attempt.
        // With the right code the reset succeeds, and login then works with Nueva2026.
        await telefono.EscribirAsync("Código", codigo);
        await telefono.TocarAsync("Restablecer contraseña");
        await telefono.EsperarAsync("Tu contraseña fue actualizada");
        await telefono.TocarAsync("OK");
        await telefono.EsperarAsync("Ingresa a tu cuenta");

        await telefono.EscribirAsync("Correo electrónico", Telefonos.Cliente);
        await telefono.EscribirAsync("Contraseña", "Nueva2026");
        await telefono.TocarAsync("Ingresar");
        await telefono.EsperarAsync("TU RUTA A LA MOTO");
    }
}
