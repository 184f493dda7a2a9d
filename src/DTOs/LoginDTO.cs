/*
 * Collects login credentials and the device push token. Deriving from ObservableValidator means
 * ValidateAllProperties checks the Required rules and reports their messages as errors.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace PELRAFEN.DTOs
{
    public partial class LoginDTO : ObservableValidator
    {


        /// <summary>
        /// With AllowEmptyStrings = false, null, empty and whitespace-only values all fail.
        /// </summary>
        [ObservableProperty]
        [Required(AllowEmptyStrings = false, ErrorMessage = "El correo electrónico no puede ser vacío, por favor verifique.")]
        [Display(Name = "Correo Electrónico", Prompt = "ejemplo@dominio.com")]
        public string username;

        [ObservableProperty]
        [Required(AllowEmptyStrings = false, ErrorMessage = "La contraseña no puede ser vacía, por favor verifique.")]
        [Display(Name = "Contraseña")]
        public string password;

        /// <summary>
        /// Required like the credentials, so validation fails until a device token is set.
        /// </summary>
        [ObservableProperty]
        [Required(AllowEmptyStrings = false, ErrorMessage = "El TokenFCM es requerido, por favor verifique.")]
        [Display(Name = "DeviceToken")]
        public string deviceToken;
    }
}
