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

    /// <summary>Registers a client through the API and sets the password of the e-mailed link.</summary>
    public static async Task CrearClienteAsync(string correo, string clave)
    {
        using var http = new HttpClient();
        var url = ApiServer.UrlBase();
        var registro = await http.PostAsJsonAsync($"{url}/Usuarios/Register", new
        {
            Nombres = "Pedro", Apellidos = "Mora", Correo_Electronico = correo, Codigo = Random.Shared.Next(10_000_000, 99_999_999).ToString(), Telefono = "04161234567"
        });
        registro.EnsureSuccessStatusCode();
        var token = Correo.UltimoPara(correo)!.Split("token=")[1];
        (await http.PostAsJsonAsync($"{url}/auth/set-password", new { Token = token, NuevaContrasenia = clave })).EnsureSuccessStatusCode();
    }

    /// <summary>Sends a call as the given user would, for changes no screen of the app makes.</summary>
    public static async Task<HttpResponseMessage> EnviarAsync(string ruta, object cuerpo, string correo = Cliente, string clave = ClaveCliente)
    {
        var (http, id) = await SesionAsync(correo, clave);
        using (http)
            return await http.PostAsJsonAsync($"{ApiServer.UrlBase()}{ruta.Replace("{id}", id)}", cuerpo);
    }

    private static async Task<(HttpClient, string)> SesionAsync(string correo, string clave)
    {
        var http = new HttpClient();
        var login = await http.PostAsJsonAsync($"{ApiServer.UrlBase()}/Login", new { Username = correo, Password = clave });
        var sesion = await login.Content.ReadFromJsonAsync<JsonElement>();
        http.DefaultRequestHeaders.Authorization = new("Bearer", sesion.GetProperty("token").GetString());
        return (http, sesion.GetProperty("data").GetProperty("usuarioId").GetString()!);
    }

    /// <summary>Calls the API as the given user would, for checks the screens don't show.</summary>
    public static async Task<JsonElement> ConsultarAsync(string ruta, string correo = Cliente, string clave = ClaveCliente)
    {
        var (http, id) = await SesionAsync(correo, clave);
        using (http)
            return (await http.GetFromJsonAsync<JsonElement>($"{ApiServer.UrlBase()}{ruta.Replace("{id}", id)}")).GetProperty("data");
    }
}
