// Stands in for the phone: it starts the app as MAUI's Android platform would (window, OnStart,
// OnResume, app links, pushes), gives every shown page a plain handler so that alerts reach the
// screen, and draws the screen as text. Inputs are numbered; commands act on those numbers, and
// the same operations are offered by visible text for tests.
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Plugin.Firebase.CloudMessaging;
using Plugin.Maui.Biometric;

namespace PELRAFEN.Device;

/// <summary>
/// Runs the app's MAUI code on a single loop, Bucle, with no phone. EncenderAsync can start the
/// backend API first; IniciarAppAsync then installs the dispatcher and platform pieces, builds the
/// app and raises the window's Created and Activated events. Each command runs its action on that
/// loop. MirarAsync then waits until the loop is idle, no animation runs and the static
/// constructor's count of open HTTP requests is zero, and redraws the current page as numbered
/// text. Those numbers live in _objetivos and hold only until the next draw. Alerts, action sheets,
/// prompts and fingerprint checks become queued Pregunta entries that are answered from the screen.
/// </summary>
public sealed class Telefono : IPantalla, IAsyncDisposable
{
    private static readonly BindingFlags Interno = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    private static int _peticionesEnCurso;

    private readonly string _carpeta;
    private readonly Action<string> _salida;
    private readonly List<Pregunta> _preguntas = new();
    private readonly List<string> _avisos = new();
    private readonly List<FCMNotification> _bandeja = new();
    private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemsCreados = new();
    private Microsoft.AspNetCore.Builder.WebApplication? _api;
    private Bucle _bucle = null!;
    private Conectividad _conectividad = new();
    private MauiApp _mauiApp = null!;
    private Window _ventana = null!;
    private Page? _paginaMostrada;
    private List<Objetivo> _objetivos = new();
    private bool _menuAbierto;

    static Telefono()
    {
        DiagnosticListener.AllListeners.Subscribe(new Observador<DiagnosticListener>(listener =>
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(new Observador<KeyValuePair<string, object?>>(evento =>
                {
                    if (evento.Key == "System.Net.Http.Request") Interlocked.Increment(ref _peticionesEnCurso);
                    else if (evento.Key == "System.Net.Http.Response") Interlocked.Decrement(ref _peticionesEnCurso);
                }), nombre => nombre is "System.Net.Http.Request" or "System.Net.Http.Response");
        }));
    }

    private Telefono(string carpeta, Action<string> salida)
    {
        _carpeta = carpeta;
        _salida = salida;
    }

    /// <summary>What the screen showed at the last look.</summary>
    public string Pantalla { get; private set; } = string.Empty;

    /// <summary>Everything printed beside the screen: toasts, alerts, links opened, errors.</summary>
    public IReadOnlyList<string> Avisos { get { lock (_avisos) return _avisos.ToList(); } }

    /// <summary>Starts the API (unless one is given) and the app on the data folder.</summary>
    public static async Task<Telefono> EncenderAsync(string carpeta, Action<string>? salida = null, bool conApi = true)
    {
        var telefono = new Telefono(carpeta, salida ?? (_ => { }));
        if (conApi) telefono._api = await Api.ApiServer.IniciarAsync();
        await telefono.IniciarAppAsync();
        return telefono;
    }

    /// <summary>Closes the app and opens it again on the same data, as a restart of the phone would.</summary>
    public async Task ReiniciarAsync()
    {
        // Only Destroying is raised before the loop is thrown away. On Android, closing the app
        // also raises Deactivated and Stopped before Destroying.
        await _bucle.Ejecutar(() => ((IWindow)_ventana).Destroying());
        _bucle.Dispose();
        _preguntas.Clear();
        _paginaMostrada = null;
        await IniciarAppAsync();
    }

    private async Task IniciarAppAsync()
    {
        _bucle = new Bucle();
        _bucle.Error += ex => Avisar($"[error] {ex.GetType().Name}: {ex.Message}");
        _conectividad = new Conectividad();
        var despachador = new Despachador(_bucle);
        DispatcherProvider.SetCurrent(despachador);
        Plataforma.Instalar(_carpeta, this, _bucle, _conectividad);
        BiometricAuthenticationService.Reader = async solicitud =>
            await PreguntarAsync(solicitud.Title, solicitud.Description, "Huella correcta", "Huella incorrecta") == "Huella correcta";
        Toast.Shown -= AlMostrarToast;
        Toast.Shown += AlMostrarToast;

        await _bucle.Ejecutar(() =>
        {
            DependencyService.RegisterSingleton<IFontNamedSizeService>(new TamanosDeFuente());
            _mauiApp = MauiProgram.CreateMauiApp();
            var servicios = new ServiciosDelTelefono(_mauiApp.Services, this);
            var contexto = new MauiContext(servicios);
            IPlatformApplication.Current = new AplicacionDelTelefono(servicios);
            var app = (Application)_mauiApp.Services.GetRequiredService<IApplication>();
            ((AplicacionDelTelefono)IPlatformApplication.Current).Application = app;
            _ventana = (Window)((IApplication)app).CreateWindow(new ActivationState(contexto));
            _ventana.Handler = ManejadorSimple.Para(contexto, _ventana);
            ((IWindow)_ventana).Created();
            ((IWindow)_ventana).Activated();
        });
        await MirarAsync();
    }

    private void AlMostrarToast(IToast toast) => Avisar($"[toast] {toast.Text}");

    public void Avisar(string linea)
    {
        lock (_avisos) _avisos.Add(linea);
        _salida(linea);
    }

    public Task<string?> PreguntarAsync(string titulo, string mensaje, params string[] opciones)
    {
        var pregunta = new Pregunta(titulo, mensaje, opciones.Where(o => !string.IsNullOrEmpty(o)).ToArray());
        lock (_preguntas) _preguntas.Add(pregunta);
        Avisar(opciones.Length > 1 || opciones.Length == 1
            ? $"[alerta] {titulo}: {mensaje}"
            : $"[pregunta] {titulo}: {mensaje}");
        return pregunta.Respuesta.Task;
    }

    private Pregunta? PreguntaAbierta { get { lock (_preguntas) return _preguntas.FirstOrDefault(); } }

    public bool EsperaTexto => PreguntaAbierta is { Opciones.Length: 0 };

    // ---------------------------------------------------------------- commands

    public async Task<string> EjecutarAsync(string linea)
    {
        var pregunta = PreguntaAbierta;
        if (pregunta is { Opciones.Length: 0 })
        {
            Responder(pregunta, linea);
            return await MirarAsync();
        }

        var partes = linea.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (partes.Length == 0) return await MirarAsync();
        var resto = linea.Trim().Length > partes[0].Length ? linea.Trim()[partes[0].Length..].Trim() : string.Empty;
        switch (partes[0].ToLowerInvariant())
        {
            case "tap": await TocarAsync(Numero(partes, 1)); break;
            case "type": await EscribirAsync(Numero(partes, 1), partes.Length > 2 ? partes[2] : string.Empty); break;
            case "pick": await ElegirAsync(Numero(partes, 1), (int)Numero(partes, 2, true)); break;
            case "toggle": await AlternarAsync(Numero(partes, 1)); break;
            case "slide": await DeslizarAsync(Numero(partes, 1), Numero(partes, 2, true)); break;
            case "pull": await JalarAsync(); break;
            case "back": await AtrasAsync(); break;
            case "menu": await MenuAsync(); break;
            case "link": await EnlaceAsync(resto); break;
            case "push": await PushAsync(resto); break;
            case "resume": await ReanudarAsync(); break;
            case "restart": await ReiniciarAsync(); break;
            case "offline": await ConexionAsync(false); break;
            case "online": await ConexionAsync(true); break;
            case "help": return Ayuda;
            default: throw new ErrorDeComando($"Comando desconocido: {partes[0]}. Escribe help para ver los comandos.");
        }
        return await MirarAsync();
    }

    public const string Ayuda = """
        Comandos:
          tap N            toca el elemento N (botón, enlace, opción, elemento de una lista)
          type N texto     escribe el texto en el campo N
          pick N índice    elige la opción (desde 0) del selector N
          toggle N         cambia el interruptor N
          slide N valor    mueve el deslizador N al valor
          pull             desliza hacia abajo para actualizar
          back             vuelve atrás o cierra la ventana emergente
          menu             abre el menú lateral
          link URL         abre un enlace en la app (invitación o crear contraseña)
          push título|texto  llega una notificación; aparece arriba para tocarla
          resume           la app vuelve del segundo plano
          restart          cierra la app y la abre de nuevo con los mismos datos (el backend sigue en marcha)
          offline / online  quita o devuelve la conexión
          quit             apaga el teléfono
        """;

    private static double Numero(string[] partes, int i, bool decimales = false)
    {
        if (partes.Length <= i || !double.TryParse(partes[i].Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n))
            throw new ErrorDeComando("Falta un número.");
        return decimales ? n : Math.Floor(n);
    }

    private Objetivo Buscar(double numero) =>
        _objetivos.FirstOrDefault(o => o.Numero == (int)numero) ?? throw new ErrorDeComando($"No hay un elemento {numero} en pantalla.");

    private Objetivo Buscar(string texto) =>
        _objetivos.FirstOrDefault(o => string.Equals(o.Texto, texto, StringComparison.OrdinalIgnoreCase))
        ?? _objetivos.FirstOrDefault(o => o.Texto.Contains(texto, StringComparison.OrdinalIgnoreCase))
        ?? throw new ErrorDeComando($"No hay en pantalla nada que tocar con el texto «{texto}».\n{Pantalla}");

    public Task TocarAsync(double numero) => Accionar(Buscar(numero), o => o.Tocar);
    public async Task TocarAsync(string texto) { await MirarAsync(); await Accionar(Buscar(texto), o => o.Tocar); }

    public Task EscribirAsync(double numero, string texto) => Escribir(Buscar(numero), texto);
    public async Task EscribirAsync(string etiqueta, string texto) { await MirarAsync(); await Escribir(Buscar(etiqueta), texto); }

    private Task Escribir(Objetivo objetivo, string texto) =>
        objetivo.Escribir == null ? throw new ErrorDeComando($"{objetivo.Numero} no es un campo de texto.") : _bucle.Ejecutar(() => objetivo.Escribir(texto));

    public Task ElegirAsync(double numero, int indice)
    {
        var objetivo = Buscar(numero);
        return objetivo.Elegir == null ? throw new ErrorDeComando($"{numero} no es un selector.") : _bucle.Ejecutar(() => objetivo.Elegir(indice));
    }

    public Task AlternarAsync(double numero) => Accionar(Buscar(numero), o => o.Alternar);

    public async Task DeslizarAsync(string texto, double valor) { await MirarAsync(); await DeslizarAsync(Buscar(texto).Numero, valor); }

    public Task DeslizarAsync(double numero, double valor)
    {
        var objetivo = Buscar(numero);
        return objetivo.Deslizar == null ? throw new ErrorDeComando($"{numero} no es un deslizador.") : _bucle.Ejecutar(() => objetivo.Deslizar(valor));
    }

    private Task Accionar(Objetivo objetivo, Func<Objetivo, Action?> accion) =>
        accion(objetivo) is { } hacer ? _bucle.Ejecutar(hacer) : throw new ErrorDeComando($"El elemento {objetivo.Numero} no hace eso.");

    /// <summary>Answers the open question: a button's text, or the text asked for.</summary>
    public async Task ResponderAsync(string respuesta)
    {
        var pregunta = await EsperarPreguntaAsync();
        Responder(pregunta, respuesta);
        await MirarAsync();
    }

    private async Task<Pregunta> EsperarPreguntaAsync()
    {
        for (var i = 0; i < 200; i++)
        {
            if (PreguntaAbierta is { } pregunta) return pregunta;
            await Task.Delay(50);
        }
        throw new ErrorDeComando($"No hay ninguna pregunta abierta.\n{Pantalla}");
    }

    private void Responder(Pregunta pregunta, string? respuesta)
    {
        lock (_preguntas) _preguntas.Remove(pregunta);
        if (pregunta.Opciones.Length > 0 && respuesta != null)
        {
            respuesta = pregunta.Opciones.FirstOrDefault(o => string.Equals(o, respuesta, StringComparison.OrdinalIgnoreCase)) ?? respuesta;
        }
        pregunta.Respuesta.TrySetResult(respuesta);
    }

    public Task JalarAsync() => _bucle.Ejecutar(() =>
    {
        var refresco = Descendientes(PaginaActual()).OfType<RefreshView>().FirstOrDefault(r => r.IsEnabled)
            ?? throw new ErrorDeComando("Esta pantalla no se actualiza deslizando.");
        refresco.IsRefreshing = true;
    });

    public async Task AtrasAsync()
    {
        if (PreguntaAbierta is { } pregunta) { Responder(pregunta, null); return; }
        await _bucle.Ejecutar(async () =>
        {
            if (Popup.Open.LastOrDefault() is { } popup)
            {
                if (!popup.TapOutside()) Avisar("[atrás] esta ventana no se cierra tocando fuera");
                return true;
            }
            if (_menuAbierto) { _menuAbierto = false; if (Shell.Current != null) Shell.Current.FlyoutIsPresented = false; return true; }
            if (Shell.Current is { } shell && shell.Navigation.NavigationStack.Count > 1) { await shell.GoToAsync(".."); return true; }
            Avisar("[atrás] no hay pantalla anterior");
            return true;
        });
    }

    public Task MenuAsync() => _bucle.Ejecutar(() =>
    {
        var shell = Shell.Current;
        var pagina = PaginaActual();
        var comportamiento = pagina != null && pagina.IsSet(Shell.FlyoutBehaviorProperty) ? Shell.GetFlyoutBehavior(pagina) : shell?.FlyoutBehavior;
        if (shell == null || pagina == null || comportamiento != FlyoutBehavior.Flyout)
            throw new ErrorDeComando("Esta pantalla no tiene menú lateral.");
        shell.FlyoutIsPresented = true;
        _menuAbierto = true;
    });

    public Task EnlaceAsync(string url)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) throw new ErrorDeComando($"No es un enlace: {url}");
        return _bucle.Ejecutar(() => Application.Current!.SendOnAppLinkRequestReceived(uri));
    }

    public Task PushAsync(string texto)
    {
        var partes = texto.Split('|', 2);
        var notificacion = new FCMNotification(partes[0].Trim(), partes.Length > 1 ? partes[1].Trim() : string.Empty);
        lock (_bandeja) _bandeja.Add(notificacion);
        Avisar($"[push] {notificacion.Title}: {notificacion.Body}");
        return _bucle.Ejecutar(() => CrossFirebaseCloudMessaging.Current.Deliver(notificacion));
    }

    public Task ReanudarAsync() => _bucle.Ejecutar(() =>
    {
        ((IWindow)_ventana).Stopped();
        ((IWindow)_ventana).Resumed();
    });

    public Task ConexionAsync(bool enLinea)
    {
        Avisar(enLinea ? "[red] con conexión" : "[red] sin conexión");
        return _bucle.Ejecutar(() => _conectividad.Cambiar(enLinea));
    }

    /// <summary>The colour of the shown text, as #RRGGBB, for what the screen tells by colour alone.</summary>
    public Task<string?> ColorDelTextoAsync(string texto) => _bucle.Ejecutar(() =>
        Descendientes(PaginaActual()).OfType<Label>().FirstOrDefault(l => l.Text?.Contains(texto) == true)?.TextColor?.ToRgbaHex()[..7]);

    /// <summary>Waits until the text shows on the screen or beside it.</summary>
    public async Task<string> EsperarAsync(string texto, int milisegundos = 15000)
    {
        var limite = DateTime.UtcNow.AddMilliseconds(milisegundos);
        while (true)
        {
            var pantalla = await MirarAsync();
            if (pantalla.Contains(texto, StringComparison.OrdinalIgnoreCase) || Avisos.Any(a => a.Contains(texto, StringComparison.OrdinalIgnoreCase)))
                return pantalla;
            if (DateTime.UtcNow > limite)
                throw new TimeoutException($"No apareció «{texto}».\n{pantalla}\n{string.Join('\n', Avisos.TakeLast(10))}");
            await Task.Delay(100);
        }
    }

    // ---------------------------------------------------------------- drawing

    /// <summary>Waits for the app to settle, then draws the screen.</summary>
    public async Task<string> MirarAsync()
    {
        // A page shown for the first time starts loading when it appears, so the screen is drawn
        // again once that settles.
        for (var i = 0; i < 5; i++)
        {
            await AsentarAsync();
            var anterior = _paginaMostrada;
            Pantalla = await _bucle.Ejecutar(Dibujar);
            if (_paginaMostrada == anterior) break;
        }
        return Pantalla;
    }

    private async Task AsentarAsync()
    {
        var quieto = 0;
        for (var i = 0; i < 300 && quieto < 3; i++)
        {
            await Task.Delay(50);
            var animando = _ventana?.Handler?.MauiContext?.Services.GetService<Microsoft.Maui.Animations.IAnimationManager>()?.Ticker.IsRunning == true;
            quieto = _bucle.Ocioso && !animando && Volatile.Read(ref _peticionesEnCurso) <= 0 ? quieto + 1 : 0;
        }
    }

    private Page? PaginaActual()
    {
        var pagina = _ventana.Page;
        if (pagina is Shell shell)
        {
            var actual = shell.CurrentPage;
            if (actual == null && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController contenido)
                actual = contenido.GetOrCreateContent();
            if (shell.Handler == null) shell.Handler = ManejadorVista.Para(_ventana.Handler!.MauiContext!);
            return actual;
        }
        return pagina;
    }

    private string Dibujar()
    {
        var pagina = PaginaActual();
        if (pagina != null && pagina != _paginaMostrada)
        {
            // On a phone, MAUI's platform raises Appearing and Disappearing as pages are shown and
            // hidden. Here nothing does, so a change of drawn page raises them through Page's
            // internal methods. A page that starts loading in Appearing therefore begins only when
            // it is first drawn, which is why MirarAsync draws again when the page changes.
            if (_paginaMostrada != null) typeof(Page).GetMethod("SendDisappearing", Interno)!.Invoke(_paginaMostrada, null);
            _paginaMostrada = pagina;
            pagina.Handler ??= ManejadorVista.Para(_ventana.Handler!.MauiContext!);
            typeof(Page).GetMethod("SendAppearing", Interno)!.Invoke(pagina, null);
        }

        var dibujo = new Dibujo();
        var pregunta = PreguntaAbierta;
        var popup = Popup.Open.LastOrDefault();
        var shell = Shell.Current;
        var menu = _menuAbierto && shell != null && shell.FlyoutIsPresented;
        if (!menu) _menuAbierto = false;

        dibujo.Linea($"══ {pagina?.Title ?? Shell.Current?.Title ?? string.Empty} ══");
        lock (_bandeja)
            foreach (var notificacion in _bandeja.ToList())
                dibujo.Objetivo($"🔔 {notificacion.Title}: {notificacion.Body}", tocar: () =>
                {
                    lock (_bandeja) _bandeja.Remove(notificacion);
                    CrossFirebaseCloudMessaging.Current.Tap(notificacion);
                }, activo: pregunta == null && popup == null);

        var interactivo = pregunta == null && popup == null && !menu;
        if (pagina != null)
        {
            if (Shell.GetTitleView(pagina) is View titulo) Recorrer(titulo, dibujo, 0, interactivo);
            Recorrer(pagina, dibujo, 0, interactivo);
        }

        if (menu && shell != null)
        {
            dibujo.Linea("── menú ──");
            foreach (var item in shell.Items)
            {
                if (item.GetType().GetProperty("MenuItem", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(item) is MenuItem menuItem)
                    dibujo.Objetivo(menuItem.Text, tocar: () => ((IMenuItemController)menuItem).Activate(), activo: pregunta == null);
            }
            if (shell.FlyoutFooter is View pie) Recorrer(pie, dibujo, 1, pregunta == null);
        }

        if (popup != null)
        {
            dibujo.Linea("── ventana emergente ──");
            Recorrer(popup, dibujo, 1, pregunta == null);
        }

        if (pregunta != null)
        {
            dibujo.Linea($"── {pregunta.Titulo} ──");
            if (!string.IsNullOrEmpty(pregunta.Mensaje)) dibujo.Linea(pregunta.Mensaje);
            if (pregunta.Opciones.Length == 0) dibujo.Linea("(escribe la respuesta)");
            foreach (var opcion in pregunta.Opciones)
                dibujo.Objetivo(opcion, tocar: () => Responder(pregunta, opcion), activo: true);
        }

        _objetivos = dibujo.Objetivos;
        return dibujo.ToString();
    }

    private void Recorrer(Element elemento, Dibujo dibujo, int nivel, bool activo, bool sinTextos = false)
    {
        if (elemento is VisualElement { IsVisible: false }) return;
        var sangria = new string(' ', nivel * 2);
        var habilitado = activo && elemento is not VisualElement { IsEnabled: false };

        switch (elemento)
        {
            case Label or Image when sinTextos:
                return;
            case Label label:
                var texto = TextoDe(label);
                if (!string.IsNullOrWhiteSpace(texto)) dibujo.Linea(sangria + texto.Trim());
                // A field without placeholder is found by the label above it.
                dibujo.UltimoTexto = texto?.Trim() ?? string.Empty;
                return;
            case Button boton:
                dibujo.Objetivo($"{sangria}(botón) {boton.Text}", boton.Text ?? string.Empty, tocar: () => ((IButton)boton).Clicked(), activo: habilitado);
                return;
            case ImageButton imagen:
                dibujo.Objetivo($"{sangria}(botón) {imagen.Source}", imagen.Source?.ToString() ?? string.Empty, tocar: () => ((IButton)imagen).Clicked(), activo: habilitado);
                return;
            case Entry entrada:
                var valor = entrada.IsPassword && !string.IsNullOrEmpty(entrada.Text) ? new string('•', entrada.Text.Length) : entrada.Text;
                dibujo.Objetivo($"{sangria}(campo) {entrada.Placeholder ?? dibujo.UltimoTexto}: {valor}", entrada.Placeholder ?? dibujo.UltimoTexto,
                    escribir: t => entrada.Text = t, activo: habilitado);
                return;
            case Editor editor:
                dibujo.Objetivo($"{sangria}(campo) {editor.Placeholder}: {editor.Text}", editor.Placeholder ?? string.Empty,
                    escribir: t => editor.Text = t, activo: habilitado);
                return;
            case Picker selector:
                var opciones = selector.ItemsSource?.Cast<object>().Select((o, i) => $"{i}={o}") ?? selector.Items.Select((o, i) => $"{i}={o}");
                dibujo.Objetivo($"{sangria}(selector) {selector.Title}: {selector.SelectedItem} [{string.Join(", ", opciones)}]", selector.Title ?? string.Empty,
                    elegir: i => selector.SelectedIndex = i, activo: habilitado);
                return;
            case Microsoft.Maui.Controls.Switch interruptor:
                dibujo.Objetivo($"{sangria}(interruptor) {(interruptor.IsToggled ? "encendido" : "apagado")}", "interruptor",
                    alternar: () => interruptor.IsToggled = !interruptor.IsToggled, activo: habilitado);
                return;
            case Slider deslizador:
                dibujo.Objetivo($"{sangria}(deslizador {deslizador.Minimum:0.##}–{deslizador.Maximum:0.##}) {deslizador.Value:0.##}", "deslizador",
                    deslizar: v => deslizador.Value = v, activo: habilitado);
                return;
            case Image imagen when FuenteDe(imagen) is { Length: > 0 } fuente:
                dibujo.Linea($"{sangria}(imagen) {fuente}");
                return;
            case ProgressBar progreso:
                dibujo.Linea($"{sangria}(progreso {progreso.Progress:P0})");
                return;
        }

        var toque = (elemento as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
        if (toque != null)
        {
            // The texts inside what is tapped make its one line, as a person reads the card.
            var vista = (View)elemento;
            var textos = string.Join(" ", Descendientes(vista).Select(d => d is Image imagen ? FuenteDe(imagen) : d is Label ? TextoDe(d) : null)
                .Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t!.Trim()));
            if (textos.Length == 0) textos = "(tocar)";
            dibujo.Objetivo($"{sangria}▸ {textos}", textos,
                tocar: () => typeof(TapGestureRecognizer).GetMethod("SendTapped", Interno)!.Invoke(toque, new object?[] { vista, null }), activo: habilitado);
            foreach (var hijo in Hijos(elemento))
                Recorrer(hijo, dibujo, nivel, activo, sinTextos: true);
            return;
        }

        if (elemento is ItemsView lista)
        {
            RecorrerLista(lista, dibujo, nivel, activo);
            return;
        }

        foreach (var hijo in Hijos(elemento))
            Recorrer(hijo, dibujo, nivel, activo, sinTextos);
    }

    private void RecorrerLista(ItemsView lista, Dibujo dibujo, int nivel, bool activo)
    {
        // Off a phone nothing hands the header and the empty view their binding context.
        if (lista is StructuredItemsView { Header: View cabecera })
        {
            BindableObject.SetInheritedBindingContext(cabecera, lista.BindingContext);
            Recorrer(cabecera, dibujo, nivel, activo);
        }
        else if (lista is StructuredItemsView { Header: string textoCabecera }) dibujo.Linea(textoCabecera);

        var items = lista.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        if (items.Count == 0)
        {
            if (lista.EmptyView is View vacia)
            {
                BindableObject.SetInheritedBindingContext(vacia, lista.BindingContext);
                Recorrer(vacia, dibujo, nivel, activo);
            }
            else if (lista.EmptyView is string textoVacio) dibujo.Linea(textoVacio);
            return;
        }

        // Each item's view is built once and kept as long as the list lives, and every item is
        // drawn. A CollectionView on a phone instead creates views only for visible rows and
        // reuses them while scrolling. Views are keyed by the item through Equals, so two equal
        // items, such as the same string twice, share one view.
        var creados = _itemsCreados.GetOrCreateValue(lista);
        foreach (var item in items)
        {
            if (!creados.TryGetValue(item, out var vista))
            {
                var plantilla = lista.ItemTemplate is DataTemplateSelector selectorPlantilla ? selectorPlantilla.SelectTemplate(item, lista) : lista.ItemTemplate;
                vista = plantilla?.CreateContent() as View ?? new Label { Text = item.ToString() };
                vista.BindingContext = item;
                vista.Parent = lista;
                creados[item] = vista;
            }
            if (lista is SelectableItemsView { SelectionMode: not SelectionMode.None } seleccionable)
            {
                var textoItem = Descendientes(vista).Select(TextoDe).FirstOrDefault(t => !string.IsNullOrWhiteSpace(t)) ?? item.ToString() ?? string.Empty;
                dibujo.Objetivo($"{new string(' ', nivel * 2)}• {textoItem}", textoItem, tocar: () => seleccionable.SelectedItem = item, activo: activo);
            }
            else
            {
                Recorrer(vista, dibujo, nivel + 1, activo);
            }
        }
    }

    private static string? FuenteDe(Image imagen) => imagen.Source switch
    {
        UriImageSource uri => uri.Uri?.ToString(),
        FileImageSource archivo => archivo.File,
        _ => null
    };

    private static string? TextoDe(Element elemento) => elemento switch
    {
        Label label => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text,
        Button boton => boton.Text,
        _ => null
    };

    private static IEnumerable<Element> Hijos(Element elemento)
    {
        if (elemento is ContentPage { Content: { } contenidoPagina }) return new[] { contenidoPagina };
        if (elemento is ContentView { Content: { } contenido }) return new[] { contenido };
        if (elemento is Border { Content: { } borde }) return new[] { borde };
        if (elemento is ScrollView { Content: { } desplazable }) return new[] { desplazable };
        if (elemento is RefreshView { Content: { } refresco }) return new[] { refresco };
        if (elemento is Layout layout) return layout.Children.OfType<Element>();
        return ((IVisualTreeElement)elemento).GetVisualChildren().OfType<Element>();
    }

    private static IEnumerable<Element> Descendientes(Element? elemento)
    {
        if (elemento == null || elemento is VisualElement { IsVisible: false }) yield break;
        yield return elemento;
        foreach (var hijo in Hijos(elemento))
            foreach (var d in Descendientes(hijo))
                yield return d;
    }

    public async ValueTask DisposeAsync()
    {
        // As in ReiniciarAsync, only Destroying is raised, not Android's Deactivated and Stopped.
        // The five-second wait and the empty catch let disposal go on when the loop is stuck or
        // already stopped. Questions still open then get null, as if dismissed, so nothing
        // awaiting them hangs.
        try { await _bucle.Ejecutar(() => ((IWindow)_ventana).Destroying()).WaitAsync(TimeSpan.FromSeconds(5)); } catch { }
        _bucle.Dispose();
        lock (_preguntas) foreach (var p in _preguntas) p.Respuesta.TrySetResult(null);
        if (_api != null) await _api.DisposeAsync();
    }

    // ---------------------------------------------------------------- pieces

    private sealed record Pregunta(string Titulo, string Mensaje, string[] Opciones)
    {
        public TaskCompletionSource<string?> Respuesta { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    private sealed class Objetivo
    {
        public int Numero { get; init; }
        public string Texto { get; init; } = string.Empty;
        public Action? Tocar { get; init; }
        public Action? Alternar { get; init; }
        public Action<string>? Escribir { get; init; }
        public Action<int>? Elegir { get; init; }
        public Action<double>? Deslizar { get; init; }
    }

    private sealed class Dibujo
    {
        private readonly StringBuilder _texto = new();
        public List<Objetivo> Objetivos { get; } = new();
        public string UltimoTexto { get; set; } = string.Empty;

        public void Linea(string linea) => _texto.AppendLine(linea);

        public void Objetivo(string linea, string? texto = null, Action? tocar = null, Action<string>? escribir = null,
            Action<int>? elegir = null, Action? alternar = null, Action<double>? deslizar = null, bool activo = true)
        {
            if (!activo)
            {
                Linea("     " + linea);
                return;
            }
            var numero = Objetivos.Count + 1;
            Objetivos.Add(new Objetivo { Numero = numero, Texto = (texto ?? linea).Trim(), Tocar = tocar, Escribir = escribir, Elegir = elegir, Alternar = alternar, Deslizar = deslizar });
            Linea($"[{numero,2}] {linea}");
        }

        public override string ToString() => _texto.ToString();
    }

    /// <summary>A handler over a plain object: enough for MAUI to count the element as shown.</summary>
    private sealed class ManejadorSimple : ElementHandler<IElement, object>
    {
        /// <summary>
        /// The mapper is empty, so no property change reaches any view. MAUI's platform handlers,
        /// unlike this one, map each property onto a native control. The platform element is a
        /// plain object.
        /// </summary>
        private ManejadorSimple() : base(new PropertyMapper<IElement, ManejadorSimple>()) { }

        protected override object CreatePlatformElement() => new();

        public static ManejadorSimple Para(IMauiContext contexto, IElement elemento)
        {
            var manejador = new ManejadorSimple();
            manejador.SetMauiContext(contexto);
            return manejador;
        }
    }

    /// <summary>The same for a page.</summary>
    private sealed class ManejadorVista : ViewHandler<IView, object>
    {
        /// <summary>
        /// Like ManejadorSimple, this handler maps nothing. Pages and the Shell get it only when
        /// drawn, in Dibujar and PaginaActual, whereas a phone gives every shown view a real
        /// platform handler.
        /// </summary>
        private ManejadorVista() : base(new PropertyMapper<IView, ManejadorVista>()) { }

        protected override object CreatePlatformView() => new();

        public static ManejadorVista Para(IMauiContext contexto)
        {
            var manejador = new ManejadorVista();
            manejador.SetMauiContext(contexto);
            return manejador;
        }
    }

    /// <summary>The app's services, plus the alert, action sheet and prompt that the screen answers.</summary>
    private sealed class ServiciosDelTelefono : IServiceProvider, IKeyedServiceProvider
    {
        private readonly IServiceProvider _app;
        private readonly Dictionary<string, object> _dialogos;

        public ServiciosDelTelefono(IServiceProvider app, Telefono telefono)
        {
            _app = app;
            _dialogos = new Dictionary<string, object>
            {
                ["Microsoft.Maui.Controls.DisplayAlert"] = (Func<Page, AlertArguments, Task<bool>>)(async (_, a) =>
                    await telefono.PreguntarAsync(a.Title ?? string.Empty, a.Message ?? string.Empty, a.Accept ?? string.Empty, a.Cancel ?? string.Empty) is { } r
                    && a.Accept != null && r == a.Accept),
                ["Microsoft.Maui.Controls.DisplayActionSheet"] = (Func<Page, ActionSheetArguments, Task<string>>)(async (_, a) =>
                    await telefono.PreguntarAsync(a.Title ?? string.Empty, string.Empty,
                        a.Buttons.Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToArray()!) ?? a.Cancel ?? string.Empty),
                ["Microsoft.Maui.Controls.DisplayPrompt"] = (Func<Page, PromptArguments, Task<string>>)(async (_, a) =>
                    await telefono.PreguntarAsync(a.Title ?? string.Empty, a.Message ?? string.Empty) ?? string.Empty)
            };
        }

        public object? GetService(Type serviceType) => _app.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) =>
            serviceKey is string clave && _dialogos.TryGetValue(clave, out var dialogo) && serviceType.IsInstanceOfType(dialogo)
                ? dialogo
                : (_app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"Sin servicio {serviceType} {serviceKey}");
    }

    private sealed class AplicacionDelTelefono : IPlatformApplication
    {
        public AplicacionDelTelefono(IServiceProvider services) => Services = services;
        public IServiceProvider Services { get; }
        public IApplication Application { get; set; } = null!;
    }

    private sealed class TamanosDeFuente : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 16,
            NamedSize.Large => 20,
            NamedSize.Title => 24,
            NamedSize.Header => 14,
            _ => 14
        };
    }

    private sealed class Observador<T> : IObserver<T>
    {
        private readonly Action<T> _alSiguiente;
        public Observador(Action<T> alSiguiente) => _alSiguiente = alSiguiente;
        public void OnCompleted() { }
        public void OnError(Exception error) { }
        public void OnNext(T value) => _alSiguiente(value);
    }
}

/// <summary>A command the screen can't carry out; said to the person, nothing else happens.</summary>
public sealed class ErrorDeComando : Exception
{
    public ErrorDeComando(string mensaje) : base(mensaje) { }
}
