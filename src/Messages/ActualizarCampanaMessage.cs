namespace PELRAFEN.Messages
{
    /// <summary>
    /// Sent when the unread notifications may have changed, so the bell counts them again.
    /// </summary>
    public class ActualizarCampanaMessage
    {
    }
}
