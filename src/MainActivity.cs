/*
 * Runs the Android entry activity: it starts Firebase, creates a notification channel and handles
 * incoming view intents. Intents are handled both at cold start and when a running instance
 * receives a new one. Because the activity is single-top, a relaunch while it is on top arrives
 * through OnNewIntent instead of a new OnCreate, so both paths feed the same HandleIntent.
 * HandleIntent passes each intent to the Firebase messaging plugin, saves an invite code or
 * password-setup token in Preferences, and sends the link URI to the MAUI application.
 * OnActivityResult reads the Google sign-in account returned for request code 9001.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.Firebase.CloudMessaging;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Firebase;

namespace PELRAFEN
{
    /// <summary>
    /// The listed configuration changes do not recreate the activity. The first filter accepts
    /// verified https invite links under /invite/, and the second accepts custom-scheme setpassword
    /// links.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    [IntentFilter(
    new[] { Intent.ActionView },
    Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
    DataScheme = "https",
    DataHost = "app.example",
    DataPathPrefix = "/invite/",
    AutoVerify = true)
    ]

    [IntentFilter(
        new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "pelrafen",
        DataHost = "setpassword")
    ]
    public class MainActivity : MauiAppCompatActivity
    {


        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Firebase is started before any intent is handed to the messaging plugin in
            // HandleIntent.
            Firebase.FirebaseApp.InitializeApp(this);
            try
            {
                Plugin.Firebase.CloudMessaging.FirebaseCloudMessagingImplementation.SmallIconRef = 2131230906;
            }
            catch
            {
            }

            // Runs on every launch; creating a channel whose id already exists does not add a
            // second channel.
            CreateNotificationChannel();

            // Manejar intent inicial (Deep Link cold start)
            if (Intent is not null)
            {
                HandleIntent(Intent);
            }
        }

        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);
            // Keeps the activity's Intent property pointing at the latest launch instead of the
            // original one.
            Intent = intent;
            if (intent is not null)
            {
                HandleIntent(intent);
            }
        }

        protected override void OnActivityResult(
            int requestCode,
            Result resultCode,
            Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only results for the sign-in request code that carry data are read.
            if (requestCode == 9001 && data is not null)
            {
                var task = GoogleSignIn.GetSignedInAccountFromIntent(data);

                try
                {
                    // GetResult throws ApiException when sign-in failed; the catch below then
                    // leaves everything unchanged.
                    var account =
                        task.GetResult(
                            Java.Lang.Class.FromType(
                                typeof(ApiException)))
                        as GoogleSignInAccount;

                    if (account != null)
                    {
                        string idToken = account.IdToken;
                        string email = account.Email;
                        string nombre = account.DisplayName;
                        string foto = account.PhotoUrl?.ToString();
                    }
                }
                catch (ApiException)
                {
                }
            }
        }

        /// <summary>
        /// Método para procesar intents (uso interno para OnCreate y OnNewIntent)
        /// </summary>
        private static void HandleIntent(Intent? intent)
        {
            if (intent is null)
            {
                return;
            }

            // Every intent, not only links, goes to the messaging plugin first.
            Plugin.Firebase.CloudMessaging.FirebaseCloudMessagingImplementation.OnNewIntent(intent);

            if (intent.Action == Intent.ActionView && intent.Data != null)
            {
                var dataStr = intent.Data.ToString() ?? string.Empty;

                // Deep Link Referidos
                if (dataStr.Contains("app.example/invite/"))
                {
                    // For a path ending in /invite/ABC123 this gives "ABC123"; an empty segment
                    // stores nothing, so any earlier code is kept.
                    var referido = intent.Data.LastPathSegment ?? string.Empty;
                    if (!string.IsNullOrEmpty(referido))
                    {
                        Preferences.Set("CodigoReferidoPendiente", referido);
                    }
                }

                // Deep Link Crear Contraseña
                if (dataStr.StartsWith("pelrafen://setpassword"))
                {
                    var token = intent.Data.GetQueryParameter("token") ?? string.Empty;
                    if (!string.IsNullOrEmpty(token))
                    {
                        Preferences.Set("SetupPasswordToken", token);
                    }
                }

                // Any absolute URI is also sent to the MAUI app, whichever branch above matched;
                // it is skipped when there is no current Application.
                if (Uri.TryCreate(dataStr, UriKind.Absolute, out var launchUri) && launchUri is not null)
                {
                    Microsoft.Maui.Controls.Application.Current?.SendOnAppLinkRequestReceived(launchUri);
                }
            }
        }

        private void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0 (O); older versions skip this.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // A package named p gives the channel id "p.general".
                var channelId = $"{PackageName}.general";

                if (GetSystemService(NotificationService) is NotificationManager notificationManager)
                {
                    var channel = new NotificationChannel(channelId, "General", NotificationImportance.Default);
                    notificationManager.CreateNotificationChannel(channel);
                }
            }
        }
    }
}
