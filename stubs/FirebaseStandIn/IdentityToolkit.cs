// Stands in for the Firebase Authentication REST API: Identity Toolkit's accounts:signUp,
// accounts:signInWithPassword and accounts:signInWithIdp, and the secure-token refresh, at the
// paths Firebase's Auth emulator serves them under (FIREBASE_AUTH_EMULATOR_HOST).
using System.Globalization;
using System.Net.Mail;
using Microsoft.AspNetCore.WebUtilities;

namespace FirebaseStandIn;

/// <summary>The JSON body of signUp and signInWithPassword; both fields are optional on the wire.</summary>
internal sealed record PasswordRequest(string? Email, string? Password);

/// <summary>The JSON body of signInWithIdp; postBody carries the provider's token as a form.</summary>
internal sealed record IdpRequest(string? PostBody, string? RequestUri);

internal static class IdentityToolkit
{
    private const string AccountsPath = "/identitytoolkit.googleapis.com/v1/accounts:";

    /// <summary>expiresIn as Firebase sends it: a string of seconds.</summary>
    private static readonly string ExpiresIn =
        ((int)Accounts.IdTokenLifetime.TotalSeconds).ToString(CultureInfo.InvariantCulture);

    public static void MapIdentityToolkit(this WebApplication app)
    {
        app.MapPost(AccountsPath + "signUp", SignUp);
        app.MapPost(AccountsPath + "signInWithPassword", SignInWithPassword);
        app.MapPost(AccountsPath + "signInWithIdp", SignInWithIdp);
        app.MapPost("/securetoken.googleapis.com/v1/token", RefreshAsync);
    }

    /// <summary>With neither email nor password the new account is anonymous.</summary>
    private static IResult SignUp(PasswordRequest body, Accounts accounts)
    {
        if (body.Email is null && body.Password is null)
        {
            return Session(accounts.Issue(accounts.CreateAnonymous().UserId), null);
        }

        if (body.Email is null)
        {
            return Failure("MISSING_EMAIL");
        }

        if (!IsEmail(body.Email))
        {
            return Failure("INVALID_EMAIL");
        }

        if (string.IsNullOrEmpty(body.Password))
        {
            return Failure("MISSING_PASSWORD");
        }

        if (body.Password.Length < 6)
        {
            return Failure("WEAK_PASSWORD : Password should be at least 6 characters");
        }

        var account = accounts.CreateWithPassword(body.Email, body.Password);
        return account is null ? Failure("EMAIL_EXISTS") : Session(accounts.Issue(account.UserId), account.Email);
    }

    /// <summary>
    /// An unknown email and a wrong password give the same INVALID_LOGIN_CREDENTIALS, as Firebase
    /// does with email enumeration protection on.
    /// </summary>
    private static IResult SignInWithPassword(PasswordRequest body, Accounts accounts)
    {
        if (body.Email is null || !IsEmail(body.Email))
        {
            return Failure("INVALID_EMAIL");
        }

        if (string.IsNullOrEmpty(body.Password))
        {
            return Failure("MISSING_PASSWORD");
        }

        var account = accounts.SignIn(body.Email, body.Password);
        return account is null ? Failure("INVALID_LOGIN_CREDENTIALS") : Session(accounts.Issue(account.UserId), account.Email);
    }

    /// <summary>Accepts only Google ID tokens that the OAuth stand-in issued.</summary>
    private static IResult SignInWithIdp(IdpRequest body, Accounts accounts, GoogleIdentities google)
    {
        if (string.IsNullOrEmpty(body.RequestUri))
        {
            return Failure("MISSING_REQUEST_URI");
        }

        var form = QueryHelpers.ParseQuery(body.PostBody);
        if (form["providerId"] != "google.com")
        {
            return Failure("INVALID_PROVIDER_ID : Provider Id is not supported.");
        }

        var email = google.EmailOf(form["id_token"].ToString());
        if (email is null)
        {
            return Failure("INVALID_IDP_RESPONSE : Invalid Idp Response: id_token is not a valid Google ID token.");
        }

        var account = accounts.ForGoogle(email);
        return Session(accounts.Issue(account.UserId), account.Email);
    }

    /// <summary>The secure-token service takes a form and answers in snake_case.</summary>
    private static async Task<IResult> RefreshAsync(HttpRequest request, Accounts accounts)
    {
        var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
        if (form["grant_type"] != "refresh_token")
        {
            return Failure("INVALID_GRANT_TYPE");
        }

        if (string.IsNullOrEmpty(form["refresh_token"]))
        {
            return Failure("MISSING_REFRESH_TOKEN");
        }

        var tokens = accounts.Refresh(form["refresh_token"].ToString());
        return tokens is null
            ? Failure("INVALID_REFRESH_TOKEN")
            : Results.Json(new
            {
                user_id = tokens.UserId,
                id_token = tokens.IdToken,
                refresh_token = tokens.RefreshToken,
                expires_in = ExpiresIn,
                token_type = "Bearer",
            });
    }

    private static IResult Session(IssuedTokens tokens, string? email) =>
        Results.Json(new
        {
            localId = tokens.UserId,
            email,
            idToken = tokens.IdToken,
            refreshToken = tokens.RefreshToken,
            expiresIn = ExpiresIn,
        });

    /// <summary>Firebase's error shape: the code, with any detail after a colon, in error.message.</summary>
    private static IResult Failure(string message) =>
        Results.Json(new { error = new { code = 400, message } }, statusCode: StatusCodes.Status400BadRequest);

    private static bool IsEmail(string email) =>
        MailAddress.TryCreate(email, out var address) && address.Address == email;
}
