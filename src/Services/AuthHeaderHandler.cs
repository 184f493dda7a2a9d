/*
 * A message handler in the HttpClient pipeline that, just before each request goes out, adds a
 * Bearer token taken from the current session.
 */
using System.Net.Http.Headers;
using PELRAFEN.Services.Login;

namespace PELRAFEN.Services
{
    /// <summary>
    /// Adds the session's Bearer token to a request that carries no Authorization header.
    /// </summary>
    public class AuthHeaderHandler : DelegatingHandler
    {
        private readonly UserSessionService _sessionService;

        public AuthHeaderHandler(UserSessionService sessionService)
        {
            _sessionService = sessionService;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The token is read at send time, so a login or logout takes effect on the next
            // request; with no user the token is null and nothing is added.
            var token = _sessionService.CurrentUser?.Token;
            // An Authorization header the caller already set is left as it is.
            if (request.Headers.Authorization == null && !string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
