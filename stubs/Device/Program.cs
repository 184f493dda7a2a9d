// Stands in for the phone: `dotnet run --project stubs/Device [-- carpeta-de-datos]` starts the
// backend stand-in and the app, and shows the screen as text. Type help for the commands.
using PELRAFEN.Device;

Console.OutputEncoding = System.Text.Encoding.UTF8;
var carpeta = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "pelrafen-telefono");
Console.WriteLine($"Datos del teléfono en {carpeta}");
await using var telefono = await Telefono.EncenderAsync(carpeta, Console.WriteLine);
Console.WriteLine(telefono.Pantalla);
Console.WriteLine("(escribe help para ver los comandos)");

while (Console.ReadLine() is { } linea)
{
    if (!telefono.EsperaTexto && linea.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase)) break;
    try
    {
        Console.WriteLine(await telefono.EjecutarAsync(linea));
    }
    catch (ErrorDeComando ex)
    {
        Console.WriteLine($"! {ex.Message}");
    }
}
Console.WriteLine("Teléfono apagado.");
