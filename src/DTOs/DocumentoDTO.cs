using CommunityToolkit.Mvvm.ComponentModel;

namespace PELRAFEN.DTOs
{
    /// <summary>
    /// Declares no members, so it carries no data.
    /// </summary>
    public class DocumentoDTO
    {
        
    }

}
