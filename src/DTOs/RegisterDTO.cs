/*
 * Bindable registration form whose edits to the checked fields re-raise IsValid, letting a bound
 * view re-evaluate submission readiness on every keystroke.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.RegularExpressions;

namespace PELRAFEN.DTOs
{
    public partial class RegisterDTO : ObservableObject
    {
        [ObservableProperty] public string nacionalidad;

        /// <summary>
        /// NotifyPropertyChangedFor makes a change here also announce IsValid, which has no setter
        /// of its own.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsValid))]
        public string codigo;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsValid))]
        public string nombres;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsValid))]
        public string apellidos;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsValid))]
        public string correo_Electronico;

        [ObservableProperty] public string direccion;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsValid))]
        public string telefono;

        /// <summary>
        /// Plain auto-properties: no change notification, and neither takes part in IsValid.
        /// </summary>
        public bool AceptaTerminos { get; set; }
        public bool AceptaComunicaciones { get; set; }

        /// <summary>
        /// Nationality, address, the referral code and the consent flags play no part; all five
        /// listed checks must pass.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(Nombres) &&
                                !string.IsNullOrWhiteSpace(Apellidos) &&
                                ValidarCedula(Codigo) &&
                                ValidarEmail(Correo_Electronico) &&
                                !string.IsNullOrWhiteSpace(Telefono);

        private bool ValidarEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) return false;
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        private bool ValidarCedula(string cedula)
        {
            if (string.IsNullOrWhiteSpace(cedula)) return false;
            // Only length is checked, no digits: "1234567" passes, "123456" fails.
            return cedula.Length >= 7;
        }

        [ObservableProperty] public string tokenFCM;
        [ObservableProperty] public string codigo_Referido;
    }
}
