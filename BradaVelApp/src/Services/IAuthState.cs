namespace BradaVel.App.Services;

/// <summary>
/// Whether a rider is signed in, as the shell routes on it: home when signed in, login when not.
/// </summary>
public interface IAuthState
{
    bool IsSignedIn { get; }

    /// <summary>Raised on the UI thread, so handlers may touch controls.</summary>
    event EventHandler? Changed;
}
