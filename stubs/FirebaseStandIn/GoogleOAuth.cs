// Stands in for Google's OAuth 2.0 endpoints that a desktop app uses: the consent page
// (accounts.google.com /o/oauth2/v2/auth) and the token endpoint (oauth2.googleapis.com /token),
// both served from this one address.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;

namespace FirebaseStandIn;

/// <summary>What an authorization code was issued for, checked again when it is exchanged.</summary>
internal sealed record PendingCode(string ClientId, string RedirectUri, string Challenge, string Email);

/// <summary>
/// Codes awaiting exchange and the Google ID tokens issued for them, so that signInWithIdp can
/// accept exactly the tokens this stand-in handed out.
/// </summary>
internal sealed class GoogleIdentities
{
    private readonly ConcurrentDictionary<string, PendingCode> codes = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, string> idTokens = new(StringComparer.Ordinal);

    public string IssueCode(PendingCode pending)
    {
        var code = Accounts.NewToken();
        codes[code] = pending;
        return code;
    }

    /// <summary>A code can be exchanged once; taking it removes it.</summary>
    public PendingCode? TakeCode(string code) => codes.TryRemove(code, out var pending) ? pending : null;

    public string IssueIdToken(string email)
    {
        var token = Accounts.NewToken();
        idTokens[token] = email;
        return token;
    }

    public string? EmailOf(string idToken) => idTokens.GetValueOrDefault(idToken);
}

internal static class GoogleOAuth
{
    /// <summary>The account that consents when the request names none with login_hint.</summary>
    private const string DefaultAccount = "google.user@example.com";

    public static void MapGoogleOAuth(this WebApplication app)
    {
        app.MapGet("/o/oauth2/v2/auth", Authorize);
        app.MapPost("/token", ExchangeAsync);
    }

    /// <summary>
    /// Plays the user at Google's consent page: consents as <c>login_hint</c> (or a default account)
    /// and redirects to the loopback redirect_uri with a code and the state; <c>deny=1</c> refuses
    /// consent, which redirects with error=access_denied.
    /// </summary>
    private static IResult Authorize(HttpRequest request, GoogleIdentities google)
    {
        var query = request.Query;
        string clientId = query["client_id"].ToString(), redirectUri = query["redirect_uri"].ToString();
        // Google shows its own error page, rather than redirecting, when the client or the
        // redirect cannot be trusted.
        if (clientId.Length == 0)
        {
            return Results.Text("Error 400: invalid_request (missing client_id)", statusCode: StatusCodes.Status400BadRequest);
        }

        if (!Uri.TryCreate(redirectUri, UriKind.Absolute, out var redirect) || redirect.Scheme != Uri.UriSchemeHttp || !redirect.IsLoopback)
        {
            return Results.Text("Error 400: invalid_request (redirect_uri must be a loopback http address)", statusCode: StatusCodes.Status400BadRequest);
        }

        string? error = null;
        var answer = new Dictionary<string, string?>();
        if (query["response_type"] != "code")
        {
            error = "unsupported_response_type";
        }
        else if (query["code_challenge_method"] != "S256" || string.IsNullOrEmpty(query["code_challenge"]))
        {
            error = "invalid_request";
        }
        else if (query["deny"] == "1")
        {
            error = "access_denied";
        }
        else
        {
            var email = string.IsNullOrEmpty(query["login_hint"]) ? DefaultAccount : query["login_hint"].ToString();
            answer["code"] = google.IssueCode(new PendingCode(clientId, redirectUri, query["code_challenge"].ToString(), email));
        }

        if (error is not null)
        {
            answer["error"] = error;
        }

        if (!string.IsNullOrEmpty(query["state"]))
        {
            answer["state"] = query["state"];
        }

        return Results.Redirect(QueryHelpers.AddQueryString(redirectUri, answer));
    }

    /// <summary>
    /// Exchanges a code for a Google ID token, checking that the client, the redirect and the PKCE
    /// verifier match what the code was issued for.
    /// </summary>
    private static async Task<IResult> ExchangeAsync(HttpRequest request, GoogleIdentities google)
    {
        var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
        if (form["grant_type"] != "authorization_code")
        {
            return Failure("unsupported_grant_type", $"Invalid grant_type: {form["grant_type"]}");
        }

        var pending = google.TakeCode(form["code"].ToString());
        if (pending is null)
        {
            return Failure("invalid_grant", "Bad Request");
        }

        if (form["client_id"] != pending.ClientId)
        {
            return Failure("invalid_client", "The OAuth client was not found.", StatusCodes.Status401Unauthorized);
        }

        if (form["redirect_uri"] != pending.RedirectUri)
        {
            return Failure("redirect_uri_mismatch", "Bad Request");
        }

        if (string.IsNullOrEmpty(form["code_verifier"]))
        {
            return Failure("invalid_grant", "Missing code verifier.");
        }

        // S256: the challenge is the base64url SHA-256 of the ASCII verifier.
        var challenge = WebEncoders.Base64UrlEncode(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString())));
        if (challenge != pending.Challenge)
        {
            return Failure("invalid_grant", "Invalid code verifier.");
        }

        return Results.Json(new
        {
            id_token = google.IssueIdToken(pending.Email),
            token_type = "Bearer",
            expires_in = 3599,
        });
    }

    private static IResult Failure(string error, string description, int status = StatusCodes.Status400BadRequest) =>
        Results.Json(new { error, error_description = description }, statusCode: status);
}
