namespace PELRAFEN.DTOs
{
    /// <summary>
    /// The profile fields the client may edit.
    /// </summary>
    public class UpdateUsuarioCommandDto
    {
        public Guid IdUsuario { get; set; }
        public string Nombres { get; set; }
        public string Apellidos { get; set; }
        public string Telefono { get; set; }
        public string Direccion { get; set; }
    }
}
