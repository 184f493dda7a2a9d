using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Android.OS;
using Android.Widget;
using GoogleApiClient = Android.Gms.Common.Apis.GoogleApiClient;
using PELRAFEN.Services.Login;
using Android.Gms.Common.Apis;

namespace PELRAFEN.Platforms.Android
{
    // Servicio compartido para Google Auth
    public class GoogleAuthService : IGoogleAuthService
    {
        /// <summary>
        /// Static so the activity result handler can complete it; each call to AuthenticateAsync
        /// replaces it, and an earlier pending task first ends with empty strings, as a cancelled
        /// sign-in does.
        /// </summary>
        public static TaskCompletionSource<(
            string Provider,
            string ProviderUserId,
            string Email,
            string Nombre)> _completionSource;

        public Task<(
            string Provider,
            string ProviderUserId,
            string Email,
            string Nombre)> AuthenticateAsync()
        {
            _completionSource?.TrySetResult((string.Empty, string.Empty, string.Empty, string.Empty));
            _completionSource = new TaskCompletionSource<(
                string Provider,
                string ProviderUserId,
                string Email,
                string Nombre)> ();

            // Lanza el intent para Google Sign-In
            string clientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";

            GoogleSignInOptions gso = new GoogleSignInOptions.Builder(GoogleSignInOptions.DefaultSignIn).
            RequestIdToken(clientId).
            RequestEmail().
            RequestProfile().
            Build();
            GoogleSignInClient gsigna = GoogleSignIn.GetClient(Microsoft.Maui.ApplicationModel.Platform.AppContext, gso);
            // Signing out first makes the account picker appear every time instead of silently
            // reusing the last Google account.
            gsigna.SignOut();
            global::Android.Content.Intent signInIntent = gsigna.SignInIntent;

            // Usa la actividad actual para StartActivityForResult:
            var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            // 9001 is the request code the activity result handler must match to route the result
            // back here.
            currentActivity.StartActivityForResult(signInIntent, 9001);

            // Returned pending; it finishes only when the activity result handler sets the result
            // on _completionSource.
            return _completionSource.Task;
        }

        public Task LogoutAsync()
        {

            // Default options are enough to sign out; no token or profile scopes are needed.
            GoogleSignInOptions gso = new GoogleSignInOptions
                .Builder(GoogleSignInOptions.DefaultSignIn).
                Build();

            GoogleSignInClient gsigna = GoogleSignIn.GetClient(Microsoft.Maui.ApplicationModel.Platform.AppContext, gso);
            gsigna.SignOut();

            return Task.CompletedTask;
        }

    }
}
