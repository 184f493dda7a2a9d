// Stands in for the PELRAFEN backend: the records it keeps in memory, seeded from seed.json.
namespace PELRAFEN.Api;

public class Categoria { public Guid CategoriaId { get; set; } public string Codigo { get; set; } = ""; public string Titulo { get; set; } = ""; public string Descripcion { get; set; } = ""; public string Imagen { get; set; } = ""; public string Estatus { get; set; } = "A"; }
public class Plan { public Guid PlanId { get; set; } public Guid CategoriaId { get; set; } public string Codigo { get; set; } = ""; public string Titulo { get; set; } = ""; public string Descripcion { get; set; } = ""; public string Caracteristicas { get; set; } = ""; public int Cuotas { get; set; } public decimal Monto_Cuotas { get; set; } public string Frecuencia { get; set; } = "M"; public string Estatus { get; set; } = "A"; }
public class Imagen { public Guid ImagenId { get; set; } public Guid PlanId { get; set; } public string Imagen_Url { get; set; } = ""; }
public class Producto { public Guid ProductoId { get; set; } public string Codigo { get; set; } = ""; public string Titulo { get; set; } = ""; public string Descripcion { get; set; } = ""; public decimal Precio { get; set; } public string ImagenUrl { get; set; } = ""; public bool Destacado { get; set; } }
public class PlanDetalle { public Guid PlanDetalleId { get; set; } public Guid PlanId { get; set; } public Guid ProductoId { get; set; } public int Cantidad { get; set; } }
public class Banner { public Guid BannerId { get; set; } public string ImagenUrl { get; set; } = ""; public string Descripcion { get; set; } = ""; public Guid? PlanId { get; set; } }
public class Usuario
{
    public Guid UsuarioId { get; set; }
    public string Nacionalidad { get; set; } = "V";
    public string Codigo { get; set; } = "";
    public string Nombres { get; set; } = "";
    public string Apellidos { get; set; } = "";
    public string Correo_Electronico { get; set; } = "";
    public string Telefono { get; set; } = "";
    public string Direccion { get; set; } = "";
    public string? Password { get; set; }
    public string Url_Foto_Perfil { get; set; } = "";
    public string Codigo_Referido { get; set; } = "";
    public string? TokenFCM { get; set; }
    public DateTime Fecha_Creacion { get; set; } = DateTime.Now;
}
public class Comentario { public Guid ComentarioId { get; set; } public string Descripcion { get; set; } = ""; public int Valoracion { get; set; } public Guid Id_Usuario { get; set; } }
public class Solicitud { public Guid SolicitudId { get; set; } public Guid PlanId { get; set; } public Guid UsuarioId { get; set; } public string Estatus { get; set; } = "N"; public DateTime FechaCreacion { get; set; } }
public class Pago
{
    public Guid PagoId { get; set; }
    public Guid SolicitudId { get; set; }
    public Guid MetodoPagoId { get; set; }
    public string Referencia { get; set; } = "";
    public decimal Monto { get; set; }
    public DateTime FechaPago { get; set; }
    public string ComprobanteUrl { get; set; } = "";
    public int NumeroCuota { get; set; }
    public string Observaciones { get; set; } = "";
    public string Estatus { get; set; } = "P";
    public Guid UsuarioId { get; set; }
    public DateTime FechaCreacion { get; set; } = DateTime.Now;
}
public class Documento { public Guid Id { get; set; } public string Tipo { get; set; } = ""; public Guid UsuarioId { get; set; } public string Estatus { get; set; } = "E"; public string FileName { get; set; } = ""; public string Url { get; set; } = ""; public DateTime FechaCreacion { get; set; } = DateTime.Now; }
public class Notificacion { public Guid NotificacionId { get; set; } public Guid UsuarioId { get; set; } public string Titulo { get; set; } = ""; public string Mensaje { get; set; } = ""; public DateTime Fecha { get; set; } = DateTime.Now; public bool EsLeida { get; set; } }
public class Referido { public Guid ReferidoId { get; set; } public Guid UsuarioId { get; set; } public string Nombre_Referido { get; set; } = ""; public string Estatus { get; set; } = "P"; public DateTime FechaCreacion { get; set; } = DateTime.Now; }
public class TipoPago { public Guid TipoPagoId { get; set; } public string Nombre { get; set; } = ""; public string Descripcion { get; set; } = ""; public string Banco { get; set; } = ""; public string Titular { get; set; } = ""; public string Documento { get; set; } = ""; public string Telefono { get; set; } = ""; public string NumeroCuenta { get; set; } = ""; public string Correo { get; set; } = ""; public string Instrucciones { get; set; } = ""; }
public class RedSocial { public Guid RedSocialId { get; set; } public string NombreRedSocial { get; set; } = ""; public string Titulo { get; set; } = ""; public string UrlRedSocial { get; set; } = ""; public string IconoPath { get; set; } = ""; }
public class TasaAdmin { public Guid TasaAdminId { get; set; } public string Codigo { get; set; } = ""; public string Descripcion { get; set; } = ""; public decimal Valor { get; set; } public string Estatus { get; set; } = "A"; }

/// <summary>Everything the backend knows, as seed.json spells it.</summary>
public class Datos
{
    public List<Categoria> Categorias { get; set; } = new();
    public List<Plan> Planes { get; set; } = new();
    public List<Imagen> Imagenes { get; set; } = new();
    public List<Producto> Productos { get; set; } = new();
    public List<PlanDetalle> PlanesDetalles { get; set; } = new();
    public List<Banner> Banners { get; set; } = new();
    public List<Usuario> Usuarios { get; set; } = new();
    public List<Comentario> Comentarios { get; set; } = new();
    public List<Solicitud> Solicitudes { get; set; } = new();
    public List<Pago> Pagos { get; set; } = new();
    public List<Documento> Documentos { get; set; } = new();
    public List<Notificacion> Notificaciones { get; set; } = new();
    public List<Referido> Referidos { get; set; } = new();
    public List<TipoPago> TiposPagos { get; set; } = new();
    public List<RedSocial> RedesSociales { get; set; } = new();
    public List<TasaAdmin> TasasAdmins { get; set; } = new();
    public Dictionary<string, Guid> Sesiones { get; } = new();
    public Dictionary<string, Guid> TokensContrasenia { get; } = new();
    public Dictionary<string, string> CodigosReset { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, (byte[] Contenido, string Tipo)> Archivos { get; } = new();
}

/// <summary>
/// The e-mail stand-in: each message is printed on the console, and the last one sent to an
/// address can be read back in the same process.
/// </summary>
public static class Correo
{
    private static readonly Dictionary<string, string> Ultimos = new(StringComparer.OrdinalIgnoreCase);

    public static void Enviar(string para, string asunto, string cuerpo)
    {
        lock (Ultimos) Ultimos[para] = cuerpo;
        Console.WriteLine($"[correo] Para: {para} | {asunto} | {cuerpo}");
    }

    public static string? UltimoPara(string para)
    {
        lock (Ultimos) return Ultimos.TryGetValue(para, out var cuerpo) ? cuerpo : null;
    }
}
