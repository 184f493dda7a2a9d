using System.Net.Http.Json;
using System.Text.Json;
using PELRAFEN.Api;
using PELRAFEN.Device;

// MAUI keeps global state (the current application, the dispatcher), so one phone at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELRAFEN.Tests;

/// <summary>Starts the backend stand-in and the app on a fresh data folder, and reaches the API directly.</summary>
public static class Telefonos
{
    public const string Cliente = "cliente@pelrafen.example";
    public const string ClaveCliente = "Cliente123";

    public static Task<Telefono> EncenderAsync() =>
        Telefono.EncenderAsync(Directory.CreateTempSubdirectory("pelrafen-test").FullName);

    public static async Task IngresarAsync(this Telefono telefono, string correo = Cliente, string clave = ClaveCliente)
    {
        await telefono.TocarAsync("Ingresar");
        await telefono.EscribirAsync("Correo electrónico", correo);
        await telefono.EscribirAsync("Contraseña", clave);
        await telefono.TocarAsync("Ingresar");
        await telefono.EsperarAsync("TU RUTA A LA MOTO");
    }

    /// <summary>A file on disk for the pickers to hand over.</summary>
    public static string Archivo(string nombre)
    {
        var ruta = Path.Combine(Directory.CreateTempSubdirectory("pelrafen-archivo").FullName, nombre);
        File.WriteAllBytes(ruta, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4 });
        return ruta;
    }

    /// <summary>Calls the API as the given user would, for checks the screens don't show.</summary>
    public static async Task<JsonElement> ConsultarAsync(string ruta, string correo = Cliente, string clave = ClaveCliente)
    {
        using var http = new HttpClient();
        var url = ApiServer.UrlBase();
        var login = await http.PostAsJsonAsync($"{url}/Login", new { Username = correo, Password = clave });
        var sesion = await login.Content.ReadFromJsonAsync<JsonElement>();
        http.DefaultRequestHeaders.Authorization = new("Bearer", sesion.GetProperty("token").GetString());
        var id = sesion.GetProperty("data").GetProperty("usuarioId").GetString();
        var respuesta = await http.GetFromJsonAsync<JsonElement>($"{url}{ruta.Replace("{id}", id)}");
        return respuesta.GetProperty("data");
    }
}
