namespace PELRAFEN.DTOs
{
    /// <summary>
    /// A payment method offered to the client.
    /// </summary>
    public class TipoPagoDto
    {
        public Guid TipoPagoId { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
    }

    /// <summary>
    /// The account the client pays into for one payment method.
    /// </summary>
    public class TipoPagoDetalleDto
    {
        public Guid TipoPagoId { get; set; }
        public string Nombre { get; set; }
        public string Banco { get; set; }
        public string Titular { get; set; }
        public string Documento { get; set; }
        public string Telefono { get; set; }
        public string NumeroCuenta { get; set; }
        public string Correo { get; set; }
        public string Instrucciones { get; set; }
    }
}
