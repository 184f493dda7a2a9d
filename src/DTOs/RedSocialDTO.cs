/*
 * Bindable record for one social-network entry; each field gets a generated property that raises
 * change notifications when set through that property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PELRAFEN.DTOs
{
    public partial class RedSocialDTO : ObservableObject
    {
        [ObservableProperty] public string redSocialId;
        [ObservableProperty] public string nombreRedSocial;
        [ObservableProperty] public string titulo;
        [ObservableProperty] public string urlRedSocial;
        [ObservableProperty] public string iconoPath;
        [ObservableProperty] public string usuarioId;
        [ObservableProperty] public string estatus;
        [ObservableProperty] public string estatusDes;
    }
}
