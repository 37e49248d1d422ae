namespace BradaVel.Backend.Auth;

using System.Text.Json.Nodes;
using System.Threading;

/// <summary>Runs the desktop Google sign-in end to end: an authorization-code flow with PKCE
/// through the system browser and a loopback redirect, then an exchange of Google's ID token
/// for a Firebase session.</summary>
public sealed class GoogleSignIn
{
    /// <summary>How long to wait for the browser round trip before giving up.</summary>
    public static readonly TimeSpan DefaultTimeout = TimeSpan.FromMinutes(10);

    private readonly HttpClient http;
    private readonly GoogleOAuthConfig oauth;
    private readonly Action<Uri> openBrowser;
    private readonly IdentityToolkitClient identity;

    public GoogleSignIn(HttpClient http, FirebaseConfig config, GoogleOAuthConfig oauth,
        Action<Uri> openBrowser, IdentityToolkitClient identity)
    {
        this.http = http;
        this.oauth = oauth;
        this.openBrowser = openBrowser;
        this.identity = identity;
    }

    /// <summary>The detail of the last failed authorization-code exchange: the HTTP status and
    /// Google's error description.</summary>
    public string? TokenExchangeError { get; private set; }

    /// <summary>Signs in with Google, opening the system browser and producing a Firebase session.</summary>
    public async Task<AuthResult> SignInAsync(CancellationToken cancellation = default)
        => await this.SignInAsync(DefaultTimeout, cancellation);

    /// <summary>Signs in with Google, waiting at most <paramref name="timeout"/> for the round trip.
    /// A timeout yields a failed result rather than an exception.</summary>
    public async Task<AuthResult> SignInAsync(TimeSpan timeout, CancellationToken cancellation = default)
    {
        // A fresh verifier and state per attempt tie this browser callback to this attempt only.
        var pkce = PkceChallenge.Create();
        using var loopback = new LoopbackListener();

        // The timeout is linked with the caller's token so either one ends the wait for the
        // browser.
        using var expiry = new CancellationTokenSource(timeout);
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellation, expiry.Token);

        try
        {
            this.openBrowser(this.AuthorizationUrl(pkce, loopback.RedirectUri));
            // The wait uses the linked token, but the later exchange uses only the caller's token,
            // so the timeout covers only the browser round trip.
            var callback = await loopback.WaitForCallbackAsync(linked.Token);

            if (callback.Error is not null)
            {
                // access_denied means the user declined consent; any other error from Google is
                // reported as Unknown.
                var failure = callback.Error == "access_denied" ? AuthFailure.InvalidCredentials : AuthFailure.Unknown;
                return AuthResult.Failed(failure, raw: callback.Error);
            }

            // The state check must precede the code exchange.
            if (callback.State != pkce.State)
            {
                return AuthResult.Failed(AuthFailure.Unknown, "state mismatch");
            }

            if (callback.Code is null)
            {
                return AuthResult.Failed(AuthFailure.Unknown, "no code");
            }

            var idToken = await this.ExchangeCodeAsync(callback.Code, pkce.Verifier,
                loopback.RedirectUri, cancellation);
            if (idToken is null)
            {
                return AuthResult.Failed(AuthFailure.Unknown, this.TokenExchangeError ?? "no id_token from Google");
            }

            return await this.identity.SignInWithGoogleAsync(idToken, cancellation);
        }
        catch (OperationCanceledException) when (linked.IsCancellationRequested)
        {
            // Telling the two apart: only the timer firing without caller cancellation is
            // TimedOut; caller cancellation reports failure None. A cancel neither of them asked
            // for is an HTTP timeout, a Network failure below.
            return expiry.IsCancellationRequested && !cancellation.IsCancellationRequested
                ? AuthResult.Failed(AuthFailure.TimedOut, "timed out waiting for the browser")
                : AuthResult.Failed(AuthFailure.None, "cancelled");
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException)
        {
            return AuthResult.Failed(AuthFailure.Network, exception.Message);
        }
    }

    /// <summary>The Google authorization URL, asking for the openid, email and profile scopes.</summary>
    internal Uri AuthorizationUrl(PkceChallenge pkce, string redirectUri)
        => new(string.Concat(
            OAuthHost("accounts.google.com"), "/o/oauth2/v2/auth",
            "?client_id=", Uri.EscapeDataString(this.oauth.ClientId),
            "&redirect_uri=", Uri.EscapeDataString(redirectUri),
            "&response_type=code&scope=openid%20email%20profile",
            "&code_challenge=", pkce.Challenge, "&code_challenge_method=S256&state=", pkce.State));

    /// <summary>Runs the exchange against an arbitrary redirect URI, for tests.</summary>
    internal Task<string?> ExchangeForTest(string redirectUri)
        => this.ExchangeCodeAsync("code", "verifier", redirectUri, CancellationToken.None);

    private async Task<string?> ExchangeCodeAsync(string code, string verifier,
        string redirectUri, CancellationToken cancellation)
    {
        var body = new Dictionary<string, string>
        {
            ["code"] = code,
            ["client_id"] = this.oauth.ClientId,
            ["redirect_uri"] = redirectUri,
            ["grant_type"] = "authorization_code",
            ["code_verifier"] = verifier,
        };
        // The secret is sent only when the registration has one.
        if (!string.IsNullOrEmpty(this.oauth.ClientSecret))
        {
            body["client_secret"] = this.oauth.ClientSecret;
        }

        using var content = new FormUrlEncodedContent(body);
        using var response = await this.http.PostAsync(new Uri(OAuthHost("oauth2.googleapis.com") + "/token"),
            content, cancellation);
        var text = await response.Content.ReadAsStringAsync(cancellation);
        if (!response.IsSuccessStatusCode)
        {
            // Google's error and error_description name the cause of a failed exchange.
            this.TokenExchangeError = $"{(int)response.StatusCode} {Describe(text)}";
            return null;
        }

        // A success body without an id_token yields null, which the caller reports as a failed
        // exchange.
        return JsonNode.Parse(text)?["id_token"]?.GetValue<string>();
    }

    /// <summary>
    /// BRADAVEL_GOOGLE_OAUTH_HOST (<c>host:port</c>) points both OAuth endpoints at a local
    /// stand-in, which serves them under Google's own paths.
    /// </summary>
    private static string OAuthHost(string service) =>
        Environment.GetEnvironmentVariable("BRADAVEL_GOOGLE_OAUTH_HOST") is { Length: > 0 } host
            ? $"http://{host}"
            : $"https://{service}";

    private static string Describe(string body)
    {
        try
        {
            var root = JsonNode.Parse(body);
            var error = root?["error"]?.ToString();
            var detail = root?["error_description"]?.ToString();
            // With no description, the error code alone is shown, or the whole body when that is
            // missing too; for example "invalid_grant: Bad Request".
            return string.IsNullOrEmpty(detail) ? error ?? body : error + ": " + detail;
        }
        catch (System.Text.Json.JsonException)
        {
            // A non-JSON error body is shown as it came.
            return body;
        }
    }
}
