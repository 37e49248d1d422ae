/*
 * Calls the Firebase Authentication REST endpoints for email, anonymous and Google sign-in and for
 * token refresh, and turns each reply into an AuthResult. The four sign-in methods differ only in
 * endpoint name and JSON payload and share PostAsync. RefreshAsync instead posts a form to the
 * secure token endpoint and reads snake_case fields. Both paths send error bodies through MapError
 * and return transport failures as results instead of throwing.
 */
using System.Globalization;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace BradaVel.Backend.Auth;

/// <summary>
/// The Firebase Authentication REST API, the same wire format a web or mobile
/// client uses.
/// </summary>
public sealed class IdentityToolkitClient
{
    private readonly HttpClient http;
    private readonly FirebaseConfig config;
    /// <summary>
    /// Supplies the time that ExpiresAt is measured from, so expiry follows whichever clock the
    /// caller injects.
    /// </summary>
    private readonly Func<DateTimeOffset> clock;

    public IdentityToolkitClient(HttpClient http, FirebaseConfig config, Func<DateTimeOffset> clock)
    {
        this.http = http;
        this.config = config;
        this.clock = clock;
    }

    public Task<AuthResult> SignInAsync(string email, string password, CancellationToken cancellation = default) =>
        PostAsync("signInWithPassword", new { email, password, returnSecureToken = true }, cancellation);

    public Task<AuthResult> SignUpAsync(string email, string password, CancellationToken cancellation = default) =>
        PostAsync("signUp", new { email, password, returnSecureToken = true }, cancellation);

    public Task<AuthResult> SignInAnonymouslyAsync(CancellationToken cancellation = default) =>
        PostAsync("signUp", new { returnSecureToken = true }, cancellation);

    public async Task<AuthResult> RefreshAsync(string refreshToken, CancellationToken cancellation = default)
    {
        try
        {
            var form = new Dictionary<string, string>
            {
                ["grant_type"] = "refresh_token",
                ["refresh_token"] = refreshToken,
            };
            using var content = new FormUrlEncodedContent(form);
            using var response = await http.PostAsync(config.SecureToken, content, cancellation);
            var body = await response.Content.ReadAsStringAsync(cancellation);
            if (!response.IsSuccessStatusCode)
            {
                return AuthResult.Failed(MapError(body), body);
            }

            using var document = JsonDocument.Parse(body);
            var root = document.RootElement;
            // The reply may omit refresh_token, in which case the token that was sent is kept, so
            // a stored token is not replaced by an empty string.
            return AuthResult.Success(new AuthTokens(
                UserId: Text(root, "user_id"),
                IdToken: Text(root, "id_token"),
                RefreshToken: Text(root, "refresh_token", refreshToken),
                ExpiresAt: ExpiryFrom(root, "expires_in")));
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException)
        {
            // HttpRequestException covers connection failures, and TaskCanceledException covers
            // both caller cancellation and HttpClient timeouts; all of these report Network.
            return AuthResult.Failed(AuthFailure.Network, exception.Message);
        }
        catch (JsonException exception)
        {
            // A success status whose body is not valid JSON reports Unknown, with the parser
            // message as the detail.
            return AuthResult.Failed(AuthFailure.Unknown, exception.Message);
        }
    }

    public Task<AuthResult> SignInWithGoogleAsync(string googleIdToken, CancellationToken cancellation = default)
    {
        // The Google ID token is sent as a form-style postBody with providerId google.com, and
        // requestUri is a fixed value.
        var payload = new
        {
            postBody = "id_token=" + googleIdToken + "&providerId=google.com",
            requestUri = "http://localhost",
            returnSecureToken = true,
            returnIdpCredential = true,
        };
        return PostAsync("signInWithIdp", payload, cancellation);
    }

    private async Task<AuthResult> PostAsync(string method, object payload, CancellationToken cancellation)
    {
        try
        {
            using var response = await http.PostAsJsonAsync(config.IdentityToolkit(method), payload, cancellation);
            var body = await response.Content.ReadAsStringAsync(cancellation);
            if (!response.IsSuccessStatusCode)
            {
                return AuthResult.Failed(MapError(body), body);
            }

            using var document = JsonDocument.Parse(body);
            var root = document.RootElement;
            // Identity Toolkit replies use camelCase names such as localId and idToken, unlike the
            // snake_case refresh reply; missing fields become empty strings.
            return AuthResult.Success(new AuthTokens(
                UserId: Text(root, "localId"),
                IdToken: Text(root, "idToken"),
                RefreshToken: Text(root, "refreshToken"),
                ExpiresAt: ExpiryFrom(root, "expiresIn")));
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException)
        {
            return AuthResult.Failed(AuthFailure.Network, exception.Message);
        }
        catch (JsonException exception)
        {
            return AuthResult.Failed(AuthFailure.Unknown, exception.Message);
        }
    }

    /// <summary>
    /// Returns the string value, or the fallback when the property is absent or JSON null.
    /// </summary>
    private static string Text(JsonElement root, string property, string fallback = "") =>
        root.TryGetProperty(property, out var value) ? value.GetString() ?? fallback : fallback;

    private DateTimeOffset ExpiryFrom(JsonElement root, string property)
    {
        // The expiry arrives as a string of seconds and falls back to 3600 when it is absent or
        // unparseable. For example, a clock reading of 12:00:00 and "1800" gives 12:30:00.
        var seconds = root.TryGetProperty(property, out var value)
            && int.TryParse(value.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed)
                ? parsed
                : 3600;
        return clock().AddSeconds(seconds);
    }

    private static AuthFailure MapError(string body)
    {
        string code;
        try
        {
            using var document = JsonDocument.Parse(body);
            code = document.RootElement.GetProperty("error").GetProperty("message").GetString() ?? string.Empty;
        }
        catch (Exception exception) when (exception is JsonException or
            KeyNotFoundException or InvalidOperationException)
        {
            // A body that is not JSON, lacks error.message, or has the wrong JSON shape maps to
            // Unknown.
            return AuthFailure.Unknown;
        }

        // Google appends human detail after a colon on some codes.
        var head = code.Split(':')[0].Trim();
        // For example, "WEAK_PASSWORD : detail" splits to WEAK_PASSWORD and maps to WeakPassword.
        // Expired or invalid refresh tokens and unknown users are reported as InvalidCredentials,
        // and any unlisted code as Unknown.
        return head switch
        {
            "INVALID_LOGIN_CREDENTIALS" or "EMAIL_NOT_FOUND" or "INVALID_PASSWORD" or "INVALID_EMAIL"
                => AuthFailure.InvalidCredentials,
            "EMAIL_EXISTS" => AuthFailure.EmailAlreadyRegistered,
            "WEAK_PASSWORD" => AuthFailure.WeakPassword,
            "USER_DISABLED" => AuthFailure.AccountDisabled,
            "TOO_MANY_ATTEMPTS_TRY_LATER" => AuthFailure.TooManyAttempts,
            "TOKEN_EXPIRED" or "INVALID_REFRESH_TOKEN" or "USER_NOT_FOUND"
                => AuthFailure.InvalidCredentials,
            _ => AuthFailure.Unknown,
        };
    }
}

/// <summary>In-memory token holder.</summary>
public sealed class InMemoryTokenStore : ITokenStore
{
    /// <summary>
    /// The token is held only in this field, so it is lost when the instance is discarded.
    /// </summary>
    private string? token;

    public InMemoryTokenStore(string? initial = null) => token = initial;

    public string? Read() => token;

    public void Write(string? refreshToken) => token = refreshToken;

    public void Clear() => token = null;
}
