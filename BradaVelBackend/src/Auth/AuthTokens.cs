namespace BradaVel.Backend.Auth;

/// <summary>A usable Firebase session: who the user is, the token the REST endpoints require,
/// and the refresh token that lets the token be renewed.</summary>
public sealed record AuthTokens(string UserId, string IdToken, string RefreshToken,
    DateTimeOffset ExpiresAt)
{
    /// <summary>True once the ID token is within 60 seconds of expiring.</summary>
    public bool IsExpiredAt(DateTimeOffset now) => now >= this.ExpiresAt.AddMinutes(-1);
}

/// <summary>
/// Failure is None on success; RawError carries the provider's own text for display or logging.
/// </summary>
public sealed record AuthResult(AuthTokens? Tokens, AuthFailure Failure, string? RawError = null)
{
    public bool Succeeded => this.Tokens is not null;

    public static AuthResult Success(AuthTokens tokens) => new(tokens, AuthFailure.None);

    public static AuthResult Failed(AuthFailure failure, string? raw = null) => new(null, failure, raw);
}
