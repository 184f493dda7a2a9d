// Stands in for the PELRAFEN backend: `dotnet run --project stubs/Api` serves it until Ctrl+C.
var app = await PELRAFEN.Api.ApiServer.IniciarAsync();
await app.WaitForShutdownAsync();
