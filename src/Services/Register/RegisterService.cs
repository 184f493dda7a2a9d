/*
 * Sends a registration DTO as JSON to a URL chosen by the caller and reports success as a boolean.
 * The session's bearer token is attached when a user is logged in. A 2xx response whose body
 * parses yields true; any other status yields false, and exceptions are logged and also yield
 * false.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PELRAFEN.AppConfiguration;
using PELRAFEN.DTOs;
using PELRAFEN.HttpResponse;
using PELRAFEN.Services.Login;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Binder;

namespace PELRAFEN.Services.Register
{
    public class RegisterService : IRegisterService
    {
        private readonly System.Net.Http.HttpClient _httpClient;
        private readonly UserSessionService _sessionService;


        public RegisterService(HttpClient httpClient, UserSessionService sessionService)
        {
            _httpClient = httpClient;
            _sessionService = sessionService;

        }

        /// <summary>
        /// apiUrl is used exactly as given; unlike the other services, no base URL is read from
        /// configuration here.
        /// </summary>
        public async Task<bool> RegisterAsync(RegisterDTO registerDTO, string apiUrl)
        {
      
            try
            {
                if (_sessionService.IsUserLoggedIn)
                {
                    _httpClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Bearer", _sessionService.CurrentUser.Token);

                }

                // Newtonsoft serializes the DTO with its default settings, so property names keep
                // their C# casing.
                var json = JsonConvert.SerializeObject(registerDTO);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
              
                var response = await _httpClient.PostAsync(apiUrl, content);

                // The response body is parsed before returning true; a body that Newtonsoft cannot
                // parse throws and becomes false in the catch.
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    JsonConvert.DeserializeObject<RegisterDTO>(result);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Network errors, timeouts and serialization errors all end here with false, so
                // the caller cannot tell them apart.
                System.Console.WriteLine("Error: " + ex.Message);
                return false;
            }
        }
    }



}
