// Stands in for what the app touches of MAUI Essentials on an Android phone. Each piece is
// installed through the internal SetDefault/SetCurrent that the platform itself uses. Storage
// lives as JSON files in the phone's data folder, so a restart keeps it; what needs a person
// (a Google account, a file from the gallery, a finger on the reader) is asked on the screen.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace PELRAFEN.Device;

/// <summary>What the platform pieces need of the screen: ask a person, and tell what happened.</summary>
public interface IPantalla
{
    Task<string?> PreguntarAsync(string titulo, string mensaje, params string[] opciones);
    void Avisar(string linea);
}

public static class Plataforma
{
    public static void Instalar(string carpeta, IPantalla pantalla, Bucle bucle, Conectividad conectividad)
    {
        Directory.CreateDirectory(carpeta);
        Poner(typeof(Preferences), "SetDefault", new Almacen(Path.Combine(carpeta, "preferences.json")));
        Poner(typeof(SecureStorage), "SetDefault", new AlmacenSeguro(new Almacen(Path.Combine(carpeta, "securestorage.json"))));
        Poner(typeof(FileSystem), "SetCurrent", new SistemaArchivos(carpeta));
        Poner(typeof(Connectivity), "SetCurrent", conectividad);
        Poner(typeof(DeviceInfo), "SetCurrent", new InfoDispositivo());
        Poner(typeof(DeviceDisplay), "SetCurrent", new Pantalla());
        Poner(typeof(AppInfo), "SetCurrent", new InfoApp());
        Poner(typeof(Launcher), "SetDefault", new Lanzador(pantalla));
        Poner(typeof(Share), "SetDefault", new Compartir(pantalla));
        Poner(typeof(WebAuthenticator), "SetDefault", new AutenticadorWeb(pantalla));
        Poner(typeof(MediaPicker), "SetDefault", new Galeria(pantalla));
        Poner(typeof(FilePicker), "SetDefault", new SelectorArchivos(pantalla));
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, new object[] { (Func<bool>)(() => bucle.EsHiloPrincipal), (Action<Action>)bucle.Encolar });
    }

    private static void Poner(Type tipo, string metodo, object implementacion) =>
        tipo.GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new[] { implementacion });

    /// <summary>Reads a file the person names; empty cancels, a missing file is said and cancels.</summary>
    internal static async Task<FileResult?> PedirArchivo(IPantalla pantalla, string titulo)
    {
        var ruta = (await pantalla.PreguntarAsync(titulo, "Escribe la ruta de un archivo de este equipo (vacío cancela)"))?.Trim().Trim('"');
        if (string.IsNullOrEmpty(ruta)) return null;
        if (!File.Exists(ruta))
        {
            pantalla.Avisar($"[archivo] no existe: {ruta}");
            return null;
        }
        var tipo = Path.GetExtension(ruta).ToLowerInvariant() switch
        {
            ".jpg" or ".jpeg" => "image/jpeg",
            ".png" => "image/png",
            ".pdf" => "application/pdf",
            _ => "application/octet-stream"
        };
        return Archivos.Crear(Path.GetFullPath(ruta), tipo);
    }
}

public sealed class Almacen : IPreferences
{
    private readonly string _archivo;
    private readonly Dictionary<string, string> _valores;

    public Almacen(string archivo)
    {
        _archivo = archivo;
        _valores = File.Exists(archivo) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(archivo)) ?? new() : new();
    }

    private static string Clave(string key, string? sharedName) => sharedName == null ? key : $"{sharedName}:{key}";

    private void Guardar() => File.WriteAllText(_archivo, JsonSerializer.Serialize(_valores));

    public bool ContainsKey(string key, string? sharedName = null) { lock (_valores) return _valores.ContainsKey(Clave(key, sharedName)); }

    public void Remove(string key, string? sharedName = null) { lock (_valores) { _valores.Remove(Clave(key, sharedName)); Guardar(); } }

    /// <summary>
    /// With no sharedName this removes every key, shared ones too, where MAUI clears only the
    /// default store.
    /// </summary>
    public void Clear(string? sharedName = null)
    {
        lock (_valores)
        {
            foreach (var k in _valores.Keys.Where(k => sharedName == null || k.StartsWith(sharedName + ":")).ToList()) _valores.Remove(k);
            Guardar();
        }
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (_valores)
        {
            if (value == null) _valores.Remove(Clave(key, sharedName));
            else _valores[Clave(key, sharedName)] = JsonSerializer.Serialize(value);
            Guardar();
        }
    }

    /// <summary>
    /// Any type is stored and read back as JSON. MAUI's Preferences accept only a fixed set of
    /// types and throw NotSupportedException for others.
    /// </summary>
    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (_valores)
            return _valores.TryGetValue(Clave(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json)! : defaultValue;
    }
}

/// <summary>
/// Keeps values as plain JSON through Almacen, with no encryption, unlike MAUI's SecureStorage,
/// which encrypts them.
/// </summary>
public sealed class AlmacenSeguro : ISecureStorage
{
    private readonly Almacen _almacen;
    public AlmacenSeguro(Almacen almacen) => _almacen = almacen;
    public Task<string?> GetAsync(string key) => Task.FromResult(_almacen.Get<string?>(key, null));
    public Task SetAsync(string key, string value) { _almacen.Set(key, value); return Task.CompletedTask; }
    public bool Remove(string key) { var habia = _almacen.ContainsKey(key); _almacen.Remove(key); return habia; }
    public void RemoveAll() => _almacen.Clear();
}

public sealed class SistemaArchivos : IFileSystem
{
    public SistemaArchivos(string carpeta)
    {
        AppDataDirectory = carpeta;
        CacheDirectory = Directory.CreateDirectory(Path.Combine(carpeta, "cache")).FullName;
    }
    public string CacheDirectory { get; }
    public string AppDataDirectory { get; }
    /// <summary>
    /// No app package exists here, so every packaged file is missing, and the exception is thrown
    /// at the call rather than carried in a faulted task.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
}

public sealed class Conectividad : IConnectivity
{
    public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => NetworkAccess == NetworkAccess.Internet ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

    public void Cambiar(bool enLinea)
    {
        NetworkAccess = enLinea ? NetworkAccess.Internet : NetworkAccess.None;
        ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
    }
}

public sealed class InfoDispositivo : IDeviceInfo
{
    public string Model => "Pixel 7";
    public string Manufacturer => "Google";
    public string Name => "Teléfono";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

public sealed class Pantalla : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    /// <summary>
    /// Handlers are dropped, so this event never fires, and the display info above is fixed.
    /// </summary>
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

public sealed class InfoApp : IAppInfo
{
    public string PackageName => "com.pelrafen.app";
    public string Name => "PELRAFEN";
    public string VersionString => "1.0";
    public Version Version => new(1, 0);
    public string BuildString => "1";
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    /// <summary>
    /// Does nothing, where MAUI opens the app's system settings page.
    /// </summary>
    public void ShowSettingsUI() { }
}

/// <summary>Opens only web links, printing them; no other app is installed on this phone.</summary>
public sealed class Lanzador : ILauncher
{
    private readonly IPantalla _pantalla;
    public Lanzador(IPantalla pantalla) => _pantalla = pantalla;
    private static bool EsWeb(Uri uri) => uri.Scheme is "http" or "https";
    /// <summary>
    /// Only http and https count as openable, where Android checks for installed apps that handle
    /// the link.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(EsWeb(uri));
    public Task<bool> OpenAsync(Uri uri)
    {
        if (!EsWeb(uri)) return Task.FromResult(false);
        _pantalla.Avisar($"[abre] {uri.AbsoluteUri}");
        return Task.FromResult(true);
    }
    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        _pantalla.Avisar($"[abre archivo] {request.File?.FullPath}");
        return Task.FromResult(true);
    }
    public async Task<bool> TryOpenAsync(Uri uri) => await CanOpenAsync(uri) && await OpenAsync(uri);
}

public sealed class Compartir : IShare
{
    private readonly IPantalla _pantalla;
    public Compartir(IPantalla pantalla) => _pantalla = pantalla;
    public Task RequestAsync(ShareTextRequest request)
    {
        _pantalla.Avisar($"[comparte] {request.Title}: {request.Text} {request.Uri}".TrimEnd());
        return Task.CompletedTask;
    }
    public Task RequestAsync(ShareFileRequest request)
    {
        _pantalla.Avisar($"[comparte] {request.File?.FullPath}");
        return Task.CompletedTask;
    }
    public Task RequestAsync(ShareMultipleFilesRequest request)
    {
        _pantalla.Avisar($"[comparte] {request.Files?.Count} archivos");
        return Task.CompletedTask;
    }
}

/// <summary>The Google account chooser: asks for the account's e-mail and name; an empty e-mail cancels.</summary>
public sealed class AutenticadorWeb : IWebAuthenticator
{
    private readonly IPantalla _pantalla;
    public AutenticadorWeb(IPantalla pantalla) => _pantalla = pantalla;

    public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions) =>
        AuthenticateAsync(webAuthenticatorOptions, CancellationToken.None);

    /// <summary>
    /// Ignores the options' URLs and the cancellation token. The result carries a random id_token
    /// with the typed e-mail and name, not what a real sign-in page returns.
    /// </summary>
    public async Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions, CancellationToken cancellationToken)
    {
        var correo = (await _pantalla.PreguntarAsync("Google", "Correo de la cuenta de Google (vacío cancela)"))?.Trim();
        if (string.IsNullOrEmpty(correo)) throw new TaskCanceledException("Inicio de sesión cancelado");
        var nombre = (await _pantalla.PreguntarAsync("Google", "Nombre de la cuenta"))?.Trim() ?? string.Empty;
        return new WebAuthenticatorResult(new Dictionary<string, string>
        {
            ["id_token"] = Convert.ToHexString(Guid.NewGuid().ToByteArray()),
            ["email"] = correo,
            ["name"] = nombre,
            ["picture"] = string.Empty
        });
    }
}

public sealed class Galeria : IMediaPicker
{
    private readonly IPantalla _pantalla;
    public Galeria(IPantalla pantalla) => _pantalla = pantalla;
    /// <summary>
    /// Fixed at true, and capture asks for a file path just as picking does.
    /// </summary>
    public bool IsCaptureSupported => true;
    /// <summary>
    /// The options are ignored, so none of the caller's settings apply, unlike the real pickers.
    /// </summary>
    public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Plataforma.PedirArchivo(_pantalla, "Galería");
    public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) =>
        await PickPhotoAsync(options) is { } foto ? new List<FileResult> { foto } : new List<FileResult>();
    public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Plataforma.PedirArchivo(_pantalla, "Cámara");
    public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => Plataforma.PedirArchivo(_pantalla, "Galería");
    public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) =>
        await PickVideoAsync(options) is { } video ? new List<FileResult> { video } : new List<FileResult>();
    public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => Plataforma.PedirArchivo(_pantalla, "Cámara");
}

public sealed class SelectorArchivos : IFilePicker
{
    private readonly IPantalla _pantalla;
    public SelectorArchivos(IPantalla pantalla) => _pantalla = pantalla;
    public Task<FileResult?> PickAsync(PickOptions? options = null) => Plataforma.PedirArchivo(_pantalla, "Archivos");
    public async Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null) =>
        await PickAsync(options) is { } archivo ? new[] { archivo } : null;
}
