// Stands in for the Plugin.Maui.Biometric package, which the registry does not serve. There is no
// fingerprint reader off a phone: the host attaches one through Reader, which answers each scan as
// a finger on the sensor would. Without a reader the hardware counts as absent.
namespace Plugin.Maui.Biometric;

public enum BiometricHwStatus { NoHardware, Unavailable, Success, NotEnrolled, LockedOut, Failure }

public enum BiometricResponseStatus { Success, Failure }

public class AuthenticationRequest
{
    public string Title { get; set; } = string.Empty;
    public string Subtitle { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string NegativeText { get; set; } = string.Empty;
}

public class AuthenticationResponse
{
    public BiometricResponseStatus Status { get; set; }
    public string ErrorMsg { get; set; } = string.Empty;
}

public interface IBiometric
{
    Task<BiometricHwStatus> GetAuthenticationStatusAsync();
    Task<AuthenticationResponse> AuthenticateAsync(AuthenticationRequest request, CancellationToken token);
}

public sealed class BiometricAuthenticationService : IBiometric
{
    public static IBiometric Default { get; } = new BiometricAuthenticationService();

    /// <summary>The host's reader: shown the request, it answers whether the scan matched.</summary>
    public static Func<AuthenticationRequest, Task<bool>>? Reader { get; set; }

    public Task<BiometricHwStatus> GetAuthenticationStatusAsync() =>
        Task.FromResult(Reader == null ? BiometricHwStatus.NoHardware : BiometricHwStatus.Success);

    public async Task<AuthenticationResponse> AuthenticateAsync(AuthenticationRequest request, CancellationToken token)
    {
        var reader = Reader;
        if (reader == null)
            return new AuthenticationResponse { Status = BiometricResponseStatus.Failure, ErrorMsg = "No hay lector" };
        var ok = await reader(request);
        return new AuthenticationResponse { Status = ok ? BiometricResponseStatus.Success : BiometricResponseStatus.Failure };
    }
}
