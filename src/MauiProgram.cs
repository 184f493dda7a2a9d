using CommunityToolkit.Maui;
using FFImageLoading.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;
using Plugin.Maui.Biometric;
using PELRAFEN.Services;
using PELRAFEN.Services.Alertas;
using PELRAFEN.Services.Banners;
using PELRAFEN.Services.Catalogo;
using PELRAFEN.Services.Categorias;
using PELRAFEN.Services.Comentarios;
using PELRAFEN.Services.Documentos;
using PELRAFEN.Services.Imagen;
using PELRAFEN.Services.Local;
using PELRAFEN.Services.Login;
using PELRAFEN.Services.Notificaciones;
using PELRAFEN.Services.Productos;
using PELRAFEN.Services.Redes;
using PELRAFEN.Services.Referidos;
using PELRAFEN.Services.Register;
using PELRAFEN.Services.Solicitudes;
using PELRAFEN.Services.TasasAdmins;
using PELRAFEN.Services.Usuario;
using System.Globalization;
using System.Reflection;
using Syncfusion.Maui.Toolkit.Hosting;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls.Handlers.Items;
#if ANDROID
using Plugin.Firebase.Core.Platforms.Android;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common;
using Android.Gms.Tasks;
using Android.Runtime;
using Android.OS;
using Android.Views;
using Android.Graphics;
using Android.Content.Res;
#endif

namespace PELRAFEN
{

    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var culture = new CultureInfo("es-VE")
            {
                NumberFormat =
               {
                NumberDecimalSeparator = ",",
                NumberGroupSeparator = ".",
                CurrencyDecimalSeparator = ",",
                CurrencyGroupSeparator = "."
                }
            };

            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            var builder = MauiApp.CreateBuilder();

            using var stream = Assembly
                .GetExecutingAssembly()
                .GetManifestResourceStream("PELRAFEN.appsettings.json");

            var config = new ConfigurationBuilder()
                .AddJsonStream(stream!)
                .Build();

            builder.Configuration.AddConfiguration(config);
         
            builder
            .UseMauiApp<App>()
            .UseFFImageLoading()
            .UseMauiCommunityToolkit()
            .ConfigureSyncfusionToolkit()
            .RegisterFirebaseServices()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");

                fonts.AddFont("SpaceGrotesk-Bold.ttf", "SpaceGroteskBold");
                fonts.AddFont("SpaceGrotesk-Light.ttf", "SpaceGroteskLight");
                fonts.AddFont("SpaceGrotesk-Medium.ttf", "SpaceGroteskMedium");
                fonts.AddFont("SpaceGrotesk-Regular.ttf", "SpaceGroteskRegular");
                fonts.AddFont("SpaceGrotesk-SemiBold.ttf", "SpaceGroteskSemiBold");
                fonts.AddFont("FA-Brands-Regular-400.otf", "FaBrandsRegular");
                fonts.AddFont("Fa-Free-Regular-400.otf", "FaRegular");
                fonts.AddFont("FA-Free-Solid-900.otf", "FaSolid");
                fonts.AddFont("Nexa-Heavy.ttf", "NexaHeavy");
                fonts.AddFont("Nexa-ExtraLight.ttf", "NexaExtraLight");
            });

            builder.Services.AddSingleton<IConnectivity>(Connectivity.Current);
            builder.Services.AddSingleton<IBiometric>(BiometricAuthenticationService.Default);
            builder.Services.AddSingleton<UserSessionService>();

            // Servicios
            builder.Services.AddSingleton<ILocalCacheService, LocalCacheService>();
            builder.Services.AddSingleton<HttpClient>();

            builder.Services.AddSingleton<IAlertService, AlertService>();

            builder.Services.AddTransient<AuthHeaderHandler>();
            builder.Services.AddSingleton<IGoogleAuthService, GoogleAuthService>();
            builder.Services.AddSingleton<IAppleAuthService, DummyAppleAuthService>();
            builder.Services.AddSingleton<IProdutosService, ProductosService>();
            builder.Services.AddSingleton<IComentariosService, ComentariosService>();
            builder.Services.AddSingleton<IDocumentosService, DocumentosService>();
            builder.Services.AddSingleton<ILoginService, LoginService>();
            builder.Services.AddSingleton<IRegisterService, RegisterService>();
            builder.Services.AddSingleton<ICatalogoService, CatalogoService>();
            builder.Services.AddSingleton<IImagenService, ImagenService>();
            builder.Services.AddSingleton<ISolicitudesService, SolicitudesService>();
            builder.Services.AddSingleton<IPagosService, PELRAFEN.Services.Pagos.PagosService>();
            builder.Services.AddSingleton<PELRAFEN.Services.RedesSociales.IRedesSocialesService, RedesSociales>();
            builder.Services.AddSingleton<IReferidosService, PELRAFEN.Services.Referidos.ReferidosService>();
            builder.Services.AddSingleton<INotificacionesService, NotificacionesService>();
            builder.Services.AddSingleton<ICategoriaService, CategoriaService>();
            builder.Services.AddSingleton<IUsuarioApiService, UsuarioApiService>();
            builder.Services.AddSingleton<IBannerService, BannerService>();
            builder.Services.AddSingleton<IAlertService, AlertService>();
            builder.Services.AddSingleton<ITasaAdminService, TasaAdminService>();

            // Landing
            builder.Services.AddTransient<Views.LandingPage>();
            builder.Services.AddTransient<ViewsModels.LandingViewModel>();

            // Registro
            builder.Services.AddTransient<Views.RegisterPage>();
            builder.Services.AddTransient<ViewsModels.RegisterViewModel>();

            // Login
            builder.Services.AddTransient<Views.LoginPage>();
            builder.Services.AddTransient<ViewsModels.LoginViewModel>();

            // LoginNew
            builder.Services.AddTransient<Views.LoginNewPage>();
            builder.Services.AddTransient<ViewsModels.LoginNewViewModel>();

            // Main (Sidebar Shell)
            builder.Services.AddTransient<Views.MainPage>();
            builder.Services.AddTransient<ViewsModels.MainViewModel>();

            // Pantallas principales del Sidebar
            builder.Services.AddTransient<Views.FinanciamientoPage>();
            builder.Services.AddTransient<ViewsModels.FinanciamientoViewModel>();

            builder.Services.AddTransient<Views.PagosPage>();
            builder.Services.AddTransient<ViewsModels.PagosViewModel>();

            builder.Services.AddTransient<Views.DocumentosPage>();
            builder.Services.AddTransient<ViewsModels.DocumentosViewModel>();

            builder.Services.AddTransient<Views.ReferidosPage>();
            builder.Services.AddTransient<ViewsModels.ReferidosViewModel>();

            builder.Services.AddTransient<Views.CatalogoDetallePage>();
            builder.Services.AddTransient<ViewsModels.CatalogoDetalleViewModel>();

            builder.Services.AddTransient<Views.DetalleCuotaPage>();
            builder.Services.AddTransient<ViewsModels.DetalleCuotaViewModel>();

            builder.Services.AddTransient<Views.MetodosPagoPage>();
            builder.Services.AddTransient<ViewsModels.MetodosPagoViewModel>();

            builder.Services.AddTransient<Views.ReportarPagoPage>();
            builder.Services.AddTransient<ViewsModels.ReportarPagoViewModel>();


            builder.Services.AddTransient<Views.DashboardView>();
            builder.Services.AddTransient<ViewsModels.DashboardViewModel>();

            builder.Services.AddTransient<Views.HistorialView>();
            builder.Services.AddTransient<ViewsModels.HistorialViewModel>();

            builder.Services.AddTransient<Views.SoporteView>();
            builder.Services.AddTransient<ViewsModels.SoporteViewModel>();

            builder.Services.AddTransient<Views.PerfilView>();
            builder.Services.AddTransient<ViewsModels.PerfilViewModel>();

            builder.Services.AddTransient<Views.StreamingHostPage>();
            builder.Services.AddTransient<ViewsModels.StreamingViewModel>();

            builder.Services.AddTransient<Views.DetallePagoPage>();
            builder.Services.AddTransient<ViewsModels.DetallePagoViewModel>();

            builder.Services.AddTransient<Views.ConfiguracionPerfilPage>();
            builder.Services.AddTransient<ViewsModels.ConfiguracionPerfilViewModel>();

            builder.Services.AddTransient<Views.CambiarPasswordPage>();
            builder.Services.AddTransient<ViewsModels.CambiarPasswordViewModel>();

            builder.Services.AddTransient<Views.NotificacionesPage>();
            builder.Services.AddTransient<ViewsModels.NotificacionesViewModel>();

            builder.Services.AddTransient<Views.PlanesPorCategoriaPage>();
            builder.Services.AddTransient<ViewsModels.PlanesPorCategoriaViewModel>();

            // CrearContrasenia
            builder.Services.AddTransient<Views.CrearContraseniaPage>();
            builder.Services.AddTransient<ViewModels.CrearContraseniaViewModel>();

            builder.Services.AddTransient<Views.RecuperarPasswordPage>();
            builder.Services.AddTransient<ViewModels.RecuperarPasswordViewModel>();

#if ANDROID
            EntryHandler.Mapper.AppendToMapping("NoUnderline", (handler, view) =>
            {
                handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
            });

            PickerHandler.Mapper.AppendToMapping("NoUnderline", (handler, view) =>
            {
                handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
            });
            CarouselViewHandler.Mapper.AppendToMapping("NoScrollOrBar", (handler, view) =>
            {
                handler.PlatformView.OverScrollMode = global::Android.Views.OverScrollMode.Never;

                handler.PlatformView.HorizontalScrollBarEnabled = false;
                handler.PlatformView.VerticalScrollBarEnabled = false;
            });
#endif


            return builder.Build();
        }
        private static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder)
        {
            builder.ConfigureLifecycleEvents(events =>
            {
#if ANDROID
                events.AddAndroid(android => android
                    .OnCreate((activity, state) =>
                    {
                        CrossFirebase.Initialize(activity, () => activity);
                    }));
#endif
            });
            return builder;
        }
    }
}
