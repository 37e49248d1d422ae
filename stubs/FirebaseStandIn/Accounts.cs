// Stands in for Firebase Authentication's user records and the ID and refresh tokens it issues
// (the state behind Identity Toolkit and the secure-token service).
using System.Security.Cryptography;

namespace FirebaseStandIn;

/// <summary>One Firebase user; anonymous users have no email, Google users no password.</summary>
internal sealed record Account(string UserId, string? Email, string? Password);

/// <summary>The tokens handed to a client on sign-in, sign-up or refresh.</summary>
internal sealed record IssuedTokens(string UserId, string IdToken, string RefreshToken);

/// <summary>
/// Users and the tokens issued to them, in memory, so that Firestore and the listen stream can
/// tell which user a bearer token belongs to and whether it is still valid.
/// </summary>
internal sealed class Accounts
{
    /// <summary>The lifetime Firebase gives an ID token; clients are told it as expiresIn.</summary>
    public static readonly TimeSpan IdTokenLifetime = TimeSpan.FromHours(1);

    private const string IdAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    private readonly Lock gate = new();
    private readonly Dictionary<string, Account> byEmail = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, (string UserId, DateTimeOffset ExpiresAt)> idTokens = new(StringComparer.Ordinal);
    private readonly Dictionary<string, string> refreshTokens = new(StringComparer.Ordinal);

    /// <summary>An account with neither email nor password, as signUp makes for an empty body.</summary>
    public Account CreateAnonymous() => new(NewUserId(), null, null);

    /// <summary>Null when the email is already taken, which Firebase reports as EMAIL_EXISTS.</summary>
    public Account? CreateWithPassword(string email, string password)
    {
        lock (gate)
        {
            if (byEmail.ContainsKey(email))
            {
                return null;
            }

            var account = new Account(NewUserId(), email, password);
            byEmail[email] = account;
            return account;
        }
    }

    /// <summary>Null for an unknown email or a wrong password alike, so neither is revealed.</summary>
    public Account? SignIn(string email, string password)
    {
        lock (gate)
        {
            return byEmail.TryGetValue(email, out var account) && account.Password == password ? account : null;
        }
    }

    /// <summary>
    /// A Google identity signs in to the account with its email, or creates one, as Firebase does
    /// with one account per email address.
    /// </summary>
    public Account ForGoogle(string email)
    {
        lock (gate)
        {
            if (!byEmail.TryGetValue(email, out var account))
            {
                account = new Account(NewUserId(), email, null);
                byEmail[email] = account;
            }

            return account;
        }
    }

    /// <summary>A fresh ID token and a refresh token for the user.</summary>
    public IssuedTokens Issue(string userId)
    {
        var refreshToken = NewToken();
        lock (gate)
        {
            refreshTokens[refreshToken] = userId;
        }

        return new IssuedTokens(userId, NewIdToken(userId), refreshToken);
    }

    /// <summary>
    /// A new ID token for a known refresh token, which stays the same as Firebase keeps it; null
    /// when the refresh token was never issued.
    /// </summary>
    public IssuedTokens? Refresh(string refreshToken)
    {
        string? userId;
        lock (gate)
        {
            refreshTokens.TryGetValue(refreshToken, out userId);
        }

        return userId is null ? null : new IssuedTokens(userId, NewIdToken(userId), refreshToken);
    }

    /// <summary>
    /// The user whose unexpired ID token is sent as <c>Authorization: Bearer</c>; null when there
    /// is none, or it is unknown or expired.
    /// </summary>
    public string? UserOf(string? authorization)
    {
        const string scheme = "Bearer ";
        if (authorization is null || !authorization.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        lock (gate)
        {
            return idTokens.TryGetValue(authorization[scheme.Length..].Trim(), out var entry)
                && entry.ExpiresAt > DateTimeOffset.UtcNow
                    ? entry.UserId
                    : null;
        }
    }

    private string NewIdToken(string userId)
    {
        var token = NewToken();
        lock (gate)
        {
            idTokens[token] = (userId, DateTimeOffset.UtcNow + IdTokenLifetime);
        }

        return token;
    }

    /// <summary>28 letters and digits, the shape of a Firebase uid.</summary>
    private static string NewUserId() => RandomNumberGenerator.GetString(IdAlphabet, 28);

    /// <summary>Opaque and unguessable; base64url so it travels in headers and forms unescaped.</summary>
    internal static string NewToken() =>
        Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
