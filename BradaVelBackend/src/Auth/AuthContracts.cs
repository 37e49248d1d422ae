/*
 * Declares the failure categories an auth call can report and the contract for keeping a refresh
 * token across sessions.
 */
namespace BradaVel.Backend.Auth;

public enum AuthFailure
{
    None,
    InvalidCredentials,
    EmailAlreadyRegistered,
    WeakPassword,
    AccountDisabled,
    TooManyAttempts,
    Network,
    TimedOut,
    Unknown,
}

/// <summary>Holds the refresh token between sessions.</summary>
public interface ITokenStore
{
    string? Read();

    void Write(string? refreshToken);

    void Clear();
}
