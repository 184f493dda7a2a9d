// Stands in for the PELRAFEN backend: the calls the app's services make, answered from memory.
// It listens where the app's appsettings.json points (ApiSettings:UrlBase) and can run alone or
// inside another process (the phone stand-in and the tests).
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PELRAFEN.Api;

public static class ApiServer
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private static readonly string[] TiposDocumento = { "CEDULA_IDENTIDAD", "COMPROBANTE_DOMICILIO", "COMPROBANTE_INGRESOS" };

    /// <summary>The UrlBase of the app's appsettings.json.</summary>
    public static string UrlBase()
    {
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PELRAFEN.Api.appsettings.json")!;
        using var doc = JsonDocument.Parse(stream);
        return doc.RootElement.GetProperty("ApiSettings").GetProperty("UrlBase").GetString()!;
    }

    public static async Task<WebApplication> IniciarAsync(string? urlBase = null)
    {
        var uri = new Uri(urlBase ?? UrlBase());
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"{uri.Scheme}://{uri.Host}:{uri.Port}");
        var app = builder.Build();
        var prefijo = uri.AbsolutePath.TrimEnd('/');
        Mapear(app.MapGroup(prefijo), prefijo, Sembrar());
        await app.StartAsync();
        Console.WriteLine($"[api] escuchando en {uri}");
        return app;
    }

    private static Datos Sembrar()
    {
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PELRAFEN.Api.seed.json")!;
        var datos = JsonSerializer.Deserialize<Datos>(stream, Json)!;
        foreach (var u in datos.Usuarios.Where(u => u.Password != null))
            u.Password = Hash(u.Password!);
        return datos;
    }

    private static string Hash(string texto) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(texto)));

    private static IResult Sobre(object? data, string mensaje = "OK", string? token = null, int conteo = 0) =>
        Results.Json(new { Action = true, Message = mensaje, StatusCode = 200, Data = data, Token = token, CountRecord = conteo }, Json);

    private static IResult Rechazo(string mensaje) => Results.Text(mensaje, "text/plain; charset=utf-8", statusCode: 400);

    private static IResult Falla(int estado, string mensaje, object? data = null) =>
        Results.Json(new { Action = false, Message = mensaje, StatusCode = estado, Data = data, Token = (string?)null, CountRecord = 0 }, Json, statusCode: estado);

    private static void Mapear(RouteGroupBuilder api, string prefijo, Datos d)
    {
        var candado = new object();

        Guid? Sesion(HttpContext ctx)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            lock (candado) return d.Sesiones.TryGetValue(header[7..].Trim(), out var id) ? id : null;
        }

        // A protected call answers 401 before its handler runs when the token is missing or unknown.
        IResult Protegido(HttpContext ctx, Func<Usuario, IResult> accion)
        {
            var id = Sesion(ctx);
            if (id == null) return Results.Unauthorized();
            lock (candado)
            {
                var usuario = d.Usuarios.FirstOrDefault(u => u.UsuarioId == id);
                return usuario == null ? Results.Unauthorized() : accion(usuario);
            }
        }

        string UrlArchivo(HttpContext ctx, string nombre) => $"{ctx.Request.Scheme}://{ctx.Request.Host}{prefijo}/Files/{nombre}";

        string Guardar(IFormFile archivo)
        {
            using var ms = new MemoryStream();
            archivo.CopyTo(ms);
            var nombre = $"{Guid.NewGuid():N}{Path.GetExtension(archivo.FileName)}";
            d.Archivos[nombre] = (ms.ToArray(), archivo.ContentType ?? "application/octet-stream");
            return nombre;
        }

        Solicitud? Aprobada(Guid usuarioId) =>
            d.Solicitudes.Where(s => s.UsuarioId == usuarioId && s.Estatus == "A").OrderByDescending(s => s.FechaCreacion).FirstOrDefault();

        int PagosAprobados(Guid usuarioId) => d.Pagos.Count(p => p.UsuarioId == usuarioId && p.Estatus == "A");

        string EstatusDocumentos(Guid usuarioId)
        {
            var docs = d.Documentos.Where(x => x.UsuarioId == usuarioId).ToList();
            if (TiposDocumento.All(t => docs.Any(x => x.Tipo == t && x.Estatus == "A"))) return "A";
            return docs.Count > 0 ? "E" : "P";
        }

        object Vista(Usuario u) => new
        {
            u.UsuarioId,
            Codigo = int.TryParse(u.Codigo, out var c) ? c : (int?)null,
            u.Nombres,
            u.Apellidos,
            u.Correo_Electronico,
            u.Telefono,
            u.Direccion,
            u.Nacionalidad,
            Iniciales = $"{u.Nombres.FirstOrDefault()}{u.Apellidos.FirstOrDefault()}",
            Genero = "",
            Fecha_Nacimiento = DateTime.MinValue,
            Nombre_Usuario = u.Correo_Electronico,
            Estatus_Documentos = EstatusDocumentos(u.UsuarioId),
            u.Url_Foto_Perfil,
            u.Codigo_Referido,
            CuotasPagadas = PagosAprobados(u.UsuarioId)
        };

        object VistaPlan(Plan p) => new
        {
            p.PlanId,
            p.Codigo,
            p.Titulo,
            p.Descripcion,
            p.Caracteristicas,
            p.Cuotas,
            p.Monto_Cuotas,
            p.Frecuencia,
            ImagenUrl = d.Imagenes.FirstOrDefault(i => i.PlanId == p.PlanId)?.Imagen_Url ?? "",
            Imagenes = d.Imagenes.Where(i => i.PlanId == p.PlanId).Select(i => new { i.ImagenId, i.Imagen_Url }),
            p.Estatus,
            EstatusDes = p.Estatus == "A" ? "ACTIVO" : "INACTIVO"
        };

        void Notificar(Guid usuarioId, string titulo, string mensaje) =>
            d.Notificaciones.Add(new Notificacion { NotificacionId = Guid.NewGuid(), UsuarioId = usuarioId, Titulo = titulo, Mensaje = mensaje });

        Usuario Crear(string? nombres, string? apellidos, string correo, string? codigoReferido)
        {
            var usuario = new Usuario
            {
                UsuarioId = Guid.NewGuid(),
                Nombres = nombres?.Trim() ?? "",
                Apellidos = apellidos?.Trim() ?? "",
                Correo_Electronico = correo.Trim(),
                Codigo_Referido = Convert.ToHexString(RandomNumberGenerator.GetBytes(3))
            };
            d.Usuarios.Add(usuario);
            var referente = string.IsNullOrWhiteSpace(codigoReferido) ? null
                : d.Usuarios.FirstOrDefault(u => u != usuario && string.Equals(u.Codigo_Referido, codigoReferido.Trim(), StringComparison.OrdinalIgnoreCase));
            if (referente != null)
            {
                d.Referidos.Add(new Referido { ReferidoId = Guid.NewGuid(), UsuarioId = referente.UsuarioId, Nombre_Referido = $"{usuario.Nombres} {usuario.Apellidos}".Trim() });
                Notificar(referente.UsuarioId, "Nuevo referido", $"{usuario.Nombres} se registró con tu código.");
            }
            return usuario;
        }

        IResult Ingreso(Usuario u, string? deviceToken)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            d.Sesiones[token] = u.UsuarioId;
            if (!string.IsNullOrEmpty(deviceToken)) u.TokenFCM = deviceToken;
            return Sobre(Vista(u), "Bienvenido", token, PagosAprobados(u.UsuarioId));
        }

        // ---- Cuenta ----
        api.MapPost("/Usuarios/Register", (RegistroRequest r) =>
        {
            lock (candado)
            {
                if (new[] { r.Nombres, r.Apellidos, r.Correo_Electronico, r.Codigo, r.Telefono }.Any(string.IsNullOrWhiteSpace))
                    return Rechazo("Faltan datos del registro.");
                if (d.Usuarios.Any(u => string.Equals(u.Correo_Electronico, r.Correo_Electronico!.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Rechazo("El correo ya está registrado.");
                if (d.Usuarios.Any(u => u.Codigo == r.Codigo!.Trim() && u.Nacionalidad == (r.Nacionalidad ?? "V")))
                    return Rechazo("La cédula ya está registrada.");

                var usuario = Crear(r.Nombres, r.Apellidos, r.Correo_Electronico!, r.Codigo_Referido);
                usuario.Nacionalidad = r.Nacionalidad ?? "V";
                usuario.Codigo = r.Codigo!.Trim();
                usuario.Telefono = r.Telefono!.Trim();
                usuario.Direccion = r.Direccion ?? "";
                usuario.TokenFCM = r.TokenFCM;

                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                d.TokensContrasenia[token] = usuario.UsuarioId;
                Correo.Enviar(usuario.Correo_Electronico, "Crea tu contraseña", $"pelrafen://setpassword?token={token}");
                return Results.Json(Vista(usuario), Json);
            }
        });

        api.MapPost("/auth/set-password", (SetPasswordRequest r) =>
        {
            lock (candado)
            {
                if (string.IsNullOrEmpty(r.Token) || !d.TokensContrasenia.Remove(r.Token, out var id))
                    return Falla(400, "El enlace no es válido o ya fue usado.", false);
                if (string.IsNullOrWhiteSpace(r.NuevaContrasenia))
                    return Falla(400, "La contraseña no puede ser vacía.", false);
                d.Usuarios.First(u => u.UsuarioId == id).Password = Hash(r.NuevaContrasenia);
                return Sobre(true, "Tu contraseña fue creada. Ya puedes ingresar.");
            }
        });

        api.MapPost("/Login", (LoginRequest r) =>
        {
            lock (candado)
            {
                var usuario = d.Usuarios.FirstOrDefault(u => string.Equals(u.Correo_Electronico, r.Username?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (usuario?.Password == null || r.Password == null || usuario.Password != Hash(r.Password))
                    return Falla(401, "Correo o contraseña incorrectos.");
                return Ingreso(usuario, r.DeviceToken);
            }
        });

        api.MapPost("/Login/GoogleLogin", (GoogleRequest r) =>
        {
            lock (candado)
            {
                if (string.IsNullOrWhiteSpace(r.Email)) return Falla(401, "Falta el correo de Google.");
                var usuario = d.Usuarios.FirstOrDefault(u => string.Equals(u.Correo_Electronico, r.Email.Trim(), StringComparison.OrdinalIgnoreCase));
                if (usuario == null)
                {
                    var partes = (r.Nombre ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    usuario = Crear(partes.ElementAtOrDefault(0), partes.ElementAtOrDefault(1), r.Email, r.CodigoReferido);
                    usuario.Url_Foto_Perfil = r.FotoUrl ?? "";
                }
                return Ingreso(usuario, r.DeviceToken);
            }
        });

        api.MapPost("/Login/Logout", (LogoutRequest r) =>
        {
            lock (candado)
            {
                foreach (var token in d.Sesiones.Where(s => s.Value == r.IdUsuario).Select(s => s.Key).ToList())
                    d.Sesiones.Remove(token);
                return Sobre(true, "Sesión cerrada");
            }
        });

        api.MapPost("/Usuarios/SolicitarReset", (ResetRequest r) =>
        {
            lock (candado)
            {
                var usuario = d.Usuarios.FirstOrDefault(u => string.Equals(u.Correo_Electronico, r.Email?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (usuario != null)
                {
                    var codigo = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
                    d.CodigosReset[usuario.Correo_Electronico] = codigo;
                    Correo.Enviar(usuario.Correo_Electronico, "Código para restablecer tu contraseña", codigo);
                }
                return Sobre(true, "Si el correo existe, se envió un código.");
            }
        });

        api.MapPost("/Usuarios/RestablecerPassword", (RestablecerRequest r) =>
        {
            lock (candado)
            {
                var usuario = d.Usuarios.FirstOrDefault(u => string.Equals(u.Correo_Electronico, r.Email?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (usuario == null || !d.CodigosReset.TryGetValue(usuario.Correo_Electronico, out var codigo) || codigo != r.Otp?.Trim())
                    return Rechazo("El código no es válido.");
                if (string.IsNullOrWhiteSpace(r.NuevaPassword))
                    return Rechazo("La contraseña no puede ser vacía.");
                d.CodigosReset.Remove(usuario.Correo_Electronico);
                usuario.Password = Hash(r.NuevaPassword);
                return Sobre(true, "Contraseña restablecida");
            }
        });

        api.MapPost("/Usuarios/CambiarPassword", (HttpContext ctx, CambiarRequest r) => Protegido(ctx, u =>
        {
            if (r.IdUsuario != u.UsuarioId) return Results.Forbid();
            if (u.Password == null || r.PasswordActual == null || u.Password != Hash(r.PasswordActual))
                return Rechazo("La contraseña actual no es correcta.");
            if (string.IsNullOrWhiteSpace(r.NuevaPassword))
                return Rechazo("La contraseña no puede ser vacía.");
            u.Password = Hash(r.NuevaPassword);
            return Sobre(true, "Contraseña actualizada");
        }));

        api.MapGet("/Usuarios/usu/{id:guid}", (HttpContext ctx, Guid id) => Protegido(ctx, u =>
        {
            var usuario = d.Usuarios.FirstOrDefault(x => x.UsuarioId == id);
            return usuario == null ? Falla(404, "Usuario no encontrado") : Sobre(Vista(usuario));
        }));

        api.MapPut("/Usuarios/{id:guid}", (HttpContext ctx, Guid id, ActualizarUsuarioRequest r) => Protegido(ctx, u =>
        {
            if (id != u.UsuarioId) return Results.Forbid();
            if (string.IsNullOrWhiteSpace(r.Nombres) || string.IsNullOrWhiteSpace(r.Apellidos))
                return Rechazo("Nombres y apellidos son obligatorios.");
            u.Nombres = r.Nombres.Trim();
            u.Apellidos = r.Apellidos.Trim();
            u.Telefono = r.Telefono?.Trim() ?? "";
            u.Direccion = r.Direccion?.Trim() ?? "";
            return Sobre(new
            {
                IdUsuario = u.UsuarioId,
                u.UsuarioId,
                u.Nacionalidad,
                Codigo = int.TryParse(u.Codigo, out var c) ? c : 0,
                u.Nombres,
                u.Apellidos,
                u.Correo_Electronico,
                u.Telefono,
                u.Direccion,
                u.Url_Foto_Perfil,
                Estatus = "A"
            }, "Datos actualizados");
        }));

        api.MapPost("/Usuarios/Foto", (HttpContext ctx) => Protegido(ctx, u =>
        {
            var form = ctx.Request.ReadFormAsync().GetAwaiter().GetResult();
            var foto = form.Files["Foto"];
            if (foto == null || foto.Length == 0) return Rechazo("Falta la foto.");
            if (form["UsuarioId"].ToString() != u.UsuarioId.ToString()) return Results.Forbid();
            u.Url_Foto_Perfil = UrlArchivo(ctx, Guardar(foto));
            return Sobre(u.Url_Foto_Perfil, "Foto actualizada");
        })).DisableAntiforgery();

        // ---- Catálogo ----
        api.MapGet("/Banners", () => { lock (candado) return Sobre(d.Banners.ToList()); });

        api.MapGet("/Productos", () =>
        {
            lock (candado)
                return Sobre(d.Productos.Where(p => p.Destacado).Select(p => new
                {
                    Id = p.ProductoId,
                    SubcategoriaId = Guid.Empty,
                    p.Codigo,
                    p.Titulo,
                    p.Descripcion,
                    p.Precio,
                    p.ImagenUrl,
                    EstatusDes = "ACTIVO"
                }).ToList());
        });

        api.MapGet("/Comentarios", () =>
        {
            lock (candado)
                return Sobre(d.Comentarios.Select(c =>
                {
                    var u = d.Usuarios.FirstOrDefault(x => x.UsuarioId == c.Id_Usuario);
                    return new
                    {
                        c.ComentarioId,
                        c.Descripcion,
                        c.Valoracion,
                        c.Id_Usuario,
                        Estatus = "A",
                        Fecha_Creacion = DateTime.Today,
                        Usuario = u == null ? null : new { IdUsuario = u.UsuarioId, u.Nombres, u.Apellidos, u.Url_Foto_Perfil }
                    };
                }).ToList());
        });

        api.MapGet("/Categorias/ConPlanesActivos", () =>
        {
            lock (candado)
                return Sobre(d.Categorias.Where(c => d.Planes.Any(p => p.CategoriaId == c.CategoriaId && p.Estatus == "A"))
                    .Select(c => new { c.CategoriaId, c.Codigo, c.Titulo, c.Descripcion, c.Imagen, c.Estatus, EstatusDes = "ACTIVO" }).ToList());
        });

        api.MapGet("/Planes", () => { lock (candado) return Sobre(d.Planes.Where(p => p.Estatus == "A").Select(VistaPlan).ToList()); });

        api.MapGet("/Planes/Top", () =>
        {
            lock (candado)
                return Sobre(d.Planes.Where(p => p.Estatus == "A")
                    .OrderByDescending(p => d.Solicitudes.Count(s => s.PlanId == p.PlanId))
                    .Take(10).Select(VistaPlan).ToList());
        });

        api.MapGet("/Planes/Categoria/{id:guid}", (Guid id) =>
        {
            lock (candado) return Sobre(d.Planes.Where(p => p.CategoriaId == id && p.Estatus == "A").Select(VistaPlan).ToList());
        });

        api.MapGet("/Planes/{id:guid}", (Guid id) =>
        {
            lock (candado)
            {
                var plan = d.Planes.FirstOrDefault(p => p.PlanId == id);
                return plan == null ? Falla(404, "Plan no encontrado") : Sobre(VistaPlan(plan));
            }
        });

        api.MapGet("/PlanesDetalles/Plan/{id:guid}", (Guid id) =>
        {
            lock (candado)
                return Sobre(d.PlanesDetalles.Where(x => x.PlanId == id).Select(x => new
                {
                    x.PlanDetalleId,
                    x.PlanId,
                    x.ProductoId,
                    x.Cantidad,
                    Estatus = "A",
                    ProductosPlanesDetalles = d.Productos.Where(p => p.ProductoId == x.ProductoId)
                        .Select(p => new { p.ProductoId, p.Codigo, p.Titulo, p.Descripcion, x.Cantidad, p.Precio, p.ImagenUrl, Estatus = "A" })
                }).ToList());
        });

        api.MapGet("/Imagenes/Plan/{id:guid}", (Guid id) =>
        {
            lock (candado) return Sobre(d.Imagenes.Where(i => i.PlanId == id).Select(i => new { i.ImagenId, i.PlanId, i.Imagen_Url, Estatus = "A" }).ToList());
        });

        // ---- Solicitudes ----
        api.MapGet("/Solicitudes/Usuario/{id:guid}", (HttpContext ctx, Guid id) => Protegido(ctx, u =>
        {
            if (id != u.UsuarioId) return Results.Forbid();
            return Sobre(d.Solicitudes.Where(s => s.UsuarioId == id).Select(s => new
            {
                s.SolicitudId,
                s.PlanId,
                s.UsuarioId,
                s.Estatus,
                s.FechaCreacion,
                Plan = d.Planes.Where(p => p.PlanId == s.PlanId).Select(VistaPlan).FirstOrDefault(),
                CuotasPagadas = d.Pagos.Count(p => p.SolicitudId == s.SolicitudId && p.Estatus == "A")
            }).ToList());
        }));

        api.MapPost("/Solicitudes", (HttpContext ctx, CrearSolicitudRequest r) => Protegido(ctx, u =>
        {
            var plan = d.Planes.FirstOrDefault(p => p.PlanId == r.SolicitudDto?.PlanId && p.Estatus == "A");
            if (plan == null) return Falla(400, "El plan no existe o no está activo.");
            d.Solicitudes.Add(new Solicitud { SolicitudId = Guid.NewGuid(), PlanId = plan.PlanId, UsuarioId = u.UsuarioId, Estatus = "N", FechaCreacion = DateTime.Now });
            Notificar(u.UsuarioId, "Solicitud recibida", $"Recibimos tu solicitud del plan {plan.Titulo}.");
            return Sobre(true, "Solicitud creada");
        }));

        // ---- Archivos ----
        api.MapPost("/Files/UploadLocal", (HttpContext ctx) => Protegido(ctx, u =>
        {
            var form = ctx.Request.ReadFormAsync().GetAwaiter().GetResult();
            var archivo = form.Files["Archivo"];
            var tipo = form["Tipo"].ToString();
            if (archivo == null || archivo.Length == 0 || !TiposDocumento.Contains(tipo)) return Falla(400, "Falta el archivo o el tipo.");
            if (form["UsuarioId"].ToString() != u.UsuarioId.ToString()) return Results.Forbid();
            var existente = Guid.TryParse(form["Id"], out var id)
                ? d.Documentos.FirstOrDefault(x => x.Id == id && x.UsuarioId == u.UsuarioId)
                : d.Documentos.FirstOrDefault(x => x.Tipo == tipo && x.UsuarioId == u.UsuarioId);
            if (existente == null)
            {
                existente = new Documento { Id = Guid.NewGuid(), UsuarioId = u.UsuarioId };
                d.Documentos.Add(existente);
            }
            existente.Tipo = tipo;
            existente.Estatus = string.IsNullOrEmpty(form["Estatus"]) ? "E" : form["Estatus"].ToString();
            existente.FileName = archivo.FileName;
            existente.Url = UrlArchivo(ctx, Guardar(archivo));
            existente.FechaCreacion = DateTime.Now;
            return Sobre(existente.Id, "Documento cargado");
        })).DisableAntiforgery();

        api.MapGet("/Files/GetFilesByUser", (HttpContext ctx) => Protegido(ctx, u =>
            Sobre(d.Documentos.Where(x => x.UsuarioId == u.UsuarioId).ToList())));

        api.MapPost("/Files/UploadComprobante", (HttpContext ctx) => Protegido(ctx, u =>
        {
            var archivo = ctx.Request.ReadFormAsync().GetAwaiter().GetResult().Files["Archivo"];
            if (archivo == null || archivo.Length == 0) return Falla(400, "Falta el comprobante.");
            return Sobre(UrlArchivo(ctx, Guardar(archivo)), "Comprobante cargado");
        })).DisableAntiforgery();

        api.MapGet("/Files/{nombre}", (string nombre) =>
        {
            lock (candado)
                return d.Archivos.TryGetValue(nombre, out var archivo) ? Results.File(archivo.Contenido, archivo.Tipo) : Results.NotFound();
        });

        // ---- Pagos ----
        api.MapGet("/TiposPagos", () =>
        {
            lock (candado) return Sobre(d.TiposPagos.Select(t => new { t.TipoPagoId, t.Nombre, t.Descripcion }).ToList());
        });

        api.MapGet("/TiposPagos/{id:guid}", (Guid id) =>
        {
            lock (candado)
            {
                var tipo = d.TiposPagos.FirstOrDefault(t => t.TipoPagoId == id);
                return tipo == null ? Falla(404, "Método no encontrado") : Sobre(tipo);
            }
        });

        api.MapPost("/Pagos", (HttpContext ctx, CrearPagoRequest r) => Protegido(ctx, u =>
        {
            var p = r.PagoDto;
            var solicitud = d.Solicitudes.FirstOrDefault(s => s.SolicitudId == p?.SolicitudId && s.UsuarioId == u.UsuarioId && s.Estatus == "A");
            if (p == null || solicitud == null) return Falla(400, "La solicitud no está aprobada.");
            if (string.IsNullOrWhiteSpace(p.Referencia) || p.Monto <= 0 || !d.TiposPagos.Any(t => t.TipoPagoId == p.MetodoPagoId))
                return Falla(400, "Faltan la referencia, el monto o el método de pago.");
            d.Pagos.Add(new Pago
            {
                PagoId = Guid.NewGuid(),
                SolicitudId = solicitud.SolicitudId,
                MetodoPagoId = p.MetodoPagoId,
                Referencia = p.Referencia.Trim(),
                Monto = p.Monto,
                FechaPago = p.FechaPago == default ? DateTime.Now : p.FechaPago,
                ComprobanteUrl = p.ComprobanteUrl ?? "",
                NumeroCuota = p.NumeroCuota,
                Observaciones = p.Observaciones ?? "",
                Estatus = "P",
                UsuarioId = u.UsuarioId
            });
            Notificar(u.UsuarioId, "Pago recibido", $"Recibimos tu reporte de pago (ref. {p.Referencia.Trim()}). Lo verificaremos pronto.");
            return Sobre(true, "Pago reportado");
        }));

        api.MapGet("/Pagos/Usuario/{id:guid}", (HttpContext ctx, Guid id) => Protegido(ctx, u =>
        {
            if (id != u.UsuarioId) return Results.Forbid();
            var solicitud = Aprobada(id);
            var plan = solicitud == null ? null : d.Planes.FirstOrDefault(p => p.PlanId == solicitud.PlanId);
            return Sobre(new
            {
                TotalCuotasPlan = plan?.Cuotas ?? 0,
                Pagos = d.Pagos.Where(p => solicitud != null && p.SolicitudId == solicitud.SolicitudId).ToList()
            });
        }));

        api.MapGet("/TasasAdmins", (HttpContext ctx) => Protegido(ctx, u =>
        {
            var tasa = d.TasasAdmins.FirstOrDefault(t => t.Estatus == "A");
            return tasa == null ? Falla(404, "No hay tasa activa") : Sobre(tasa);
        }));

        // ---- Notificaciones, referidos, redes ----
        api.MapGet("/Notificacion/GetByUsuarioId", (HttpContext ctx, Guid usuarioId) => Protegido(ctx, u =>
        {
            if (usuarioId != u.UsuarioId) return Results.Forbid();
            return Sobre(d.Notificaciones.Where(n => n.UsuarioId == usuarioId).OrderByDescending(n => n.Fecha).Select(n => new
            {
                n.NotificacionId,
                n.Titulo,
                n.Mensaje,
                FechaStr = n.Fecha.ToString("dd/MM/yyyy HH:mm"),
                n.EsLeida,
                Estatus = n.EsLeida ? "L" : "N"
            }).ToList());
        }));

        api.MapGet("/Notificacion/GetSinLeerCount", (HttpContext ctx, Guid usuarioId) => Protegido(ctx, u =>
            usuarioId != u.UsuarioId ? Results.Forbid() : Sobre(d.Notificaciones.Count(n => n.UsuarioId == usuarioId && !n.EsLeida))));

        api.MapPost("/Notificacion/MarcarLeida", (HttpContext ctx, MarcarLeidaRequest r) => Protegido(ctx, u =>
        {
            var notificacion = d.Notificaciones.FirstOrDefault(n => n.NotificacionId == r.NotificacionId && n.UsuarioId == u.UsuarioId);
            if (notificacion == null) return Falla(404, "Notificación no encontrada");
            notificacion.EsLeida = true;
            return Sobre(true);
        }));

        api.MapGet("/Referidos", (HttpContext ctx, Guid usuarioId) => Protegido(ctx, u =>
            usuarioId != u.UsuarioId ? Results.Forbid()
                : Sobre(d.Referidos.Where(r => r.UsuarioId == usuarioId).OrderByDescending(r => r.FechaCreacion)
                    .Select(r => new { r.ReferidoId, r.Nombre_Referido, r.UsuarioId, r.Estatus, r.FechaCreacion }).ToList())));

        api.MapGet("/RedesSociales", () => { lock (candado) return Sobre(d.RedesSociales.ToList()); });

        api.MapGet("/RedesSociales/{nombre}", (string nombre) =>
        {
            lock (candado)
            {
                var red = d.RedesSociales.FirstOrDefault(r => string.Equals(r.NombreRedSocial, nombre, StringComparison.OrdinalIgnoreCase));
                return red == null ? Falla(404, "Red social no encontrada") : Sobre(red);
            }
        });
    }
}

public record RegistroRequest(string? Nacionalidad, string? Codigo, string? Nombres, string? Apellidos, string? Correo_Electronico,
    string? Direccion, string? Telefono, string? TokenFCM, string? Codigo_Referido);
public record SetPasswordRequest(string? Token, string? NuevaContrasenia);
public record LoginRequest(string? Username, string? Password, string? DeviceToken);
public record GoogleRequest(string? Email, string? Nombre, string? FotoUrl, string? DeviceToken, string? CodigoReferido);
public record LogoutRequest(Guid IdUsuario);
public record ResetRequest(string? Email);
public record RestablecerRequest(string? Email, string? Otp, string? NuevaPassword);
public record CambiarRequest(Guid IdUsuario, string? PasswordActual, string? NuevaPassword);
public record ActualizarUsuarioRequest(Guid IdUsuario, string? Nombres, string? Apellidos, string? Telefono, string? Direccion);
public record SolicitudBody(Guid PlanId, Guid UsuarioId);
public record CrearSolicitudRequest(SolicitudBody? SolicitudDto);
public record PagoBody(Guid SolicitudId, Guid MetodoPagoId, string? Referencia, decimal Monto, DateTime FechaPago, string? ComprobanteUrl,
    int NumeroCuota, string? Observaciones);
public record CrearPagoRequest(PagoBody? PagoDto);
public record MarcarLeidaRequest(Guid NotificacionId);
