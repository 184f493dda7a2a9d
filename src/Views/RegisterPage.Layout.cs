/*
 * Builds the registration form in code, binding its controls to a RegisterViewModel taken from the
 * service container.
 */
using Microsoft.Extensions.DependencyInjection;
using PELRAFEN.DTOs;
using PELRAFEN.ViewsModels;

namespace PELRAFEN.Views;
public partial class RegisterPage : ContentPage
{

    public RegisterPage()
	{
		InitializeComponent();
        BindingContext = ServiceHelper.GetService<RegisterViewModel>();
    }

    /// <summary>
    /// Name, surname and email bind through Registro, so edits write straight into that DTO.
    /// </summary>
    private void InitializeComponent()
    {
        var nombresEntry = new Entry { Placeholder = "Nombres" };
        nombresEntry.SetBinding(Entry.TextProperty, $"{nameof(RegisterViewModel.Registro)}.{nameof(RegisterDTO.Nombres)}", BindingMode.TwoWay);

        var apellidosEntry = new Entry { Placeholder = "Apellidos" };
        apellidosEntry.SetBinding(Entry.TextProperty, $"{nameof(RegisterViewModel.Registro)}.{nameof(RegisterDTO.Apellidos)}", BindingMode.TwoWay);

        var correoEntry = new Entry { Placeholder = "Correo electrónico", Keyboard = Keyboard.Email };
        correoEntry.SetBinding(Entry.TextProperty, $"{nameof(RegisterViewModel.Registro)}.{nameof(RegisterDTO.Correo_Electronico)}", BindingMode.TwoWay);

        var tipoCedulaButton = new Button();
        tipoCedulaButton.SetBinding(Button.CommandProperty, nameof(RegisterViewModel.SeleccionarTipoCedulaCommand));
        tipoCedulaButton.SetBinding(Button.TextProperty, nameof(RegisterViewModel.SelectedTipoCedula));

        var cedulaEntry = new Entry { Placeholder = "Cédula" };
        cedulaEntry.SetBinding(Entry.TextProperty, nameof(RegisterViewModel.CedulaSinPrefijo), BindingMode.TwoWay);

        var operadoraButton = new Button();
        operadoraButton.SetBinding(Button.CommandProperty, nameof(RegisterViewModel.SeleccionarOperadoraCommand));
        operadoraButton.SetBinding(Button.TextProperty, nameof(RegisterViewModel.SelectedOperadora));

        var telefonoEntry = new Entry { Placeholder = "Teléfono" };
        telefonoEntry.SetBinding(Entry.TextProperty, nameof(RegisterViewModel.TelefonoSinPrefijo), BindingMode.TwoWay);

        var codigoManualEntry = new Entry { Placeholder = "Código de referido" };
        codigoManualEntry.SetBinding(VisualElement.IsVisibleProperty, nameof(RegisterViewModel.IsCodigoManualVisible));
        codigoManualEntry.SetBinding(Entry.TextProperty, nameof(RegisterViewModel.CodigoReferido), BindingMode.TwoWay);

        var codigoAplicadoLabel = new Label();
        codigoAplicadoLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(RegisterViewModel.IsCodigoAplicadoVisible));
        codigoAplicadoLabel.SetBinding(Label.TextProperty, nameof(RegisterViewModel.CodigoReferido));

        var terminosButton = new Button { Text = "Ver términos y condiciones" };
        terminosButton.SetBinding(Button.CommandProperty, nameof(RegisterViewModel.VerTerminosCommand));

        var registerButton = new Button { Text = "Registrarme" };
        registerButton.SetBinding(Button.CommandProperty, nameof(RegisterViewModel.RegisterMethodCommand));

        var registerGoogleButton = new Button { Text = "Registrarme con Google" };
        registerGoogleButton.SetBinding(Button.CommandProperty, nameof(RegisterViewModel.RegisterGoogleCommand));

        var loginButton = new Button { Text = "Ya tengo cuenta" };
        loginButton.SetBinding(Button.CommandProperty, nameof(RegisterViewModel.GoToLoginCommand));

        var busyIndicator = new ActivityIndicator();
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(RegisterViewModel.IsBusy));
        busyIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(RegisterViewModel.IsBusy));

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Children =
                {
                    nombresEntry,
                    apellidosEntry,
                    correoEntry,
                    tipoCedulaButton,
                    cedulaEntry,
                    operadoraButton,
                    telefonoEntry,
                    codigoManualEntry,
                    codigoAplicadoLabel,
                    terminosButton,
                    registerButton,
                    registerGoogleButton,
                    loginButton,
                    busyIndicator
                }
            }
        };
    }

}
