namespace BradaVel.Backend.Realtime;

/// <summary>
/// Change notification from other running clients.
/// </summary>
public interface IChangeNotifier
{
    /// <summary>Fires with the changed path.</summary>
    event EventHandler<string>? Changed;

    /// <summary>
    /// Notifications are scoped to one user's documents.
    /// </summary>
    Task StartAsync(string userId, CancellationToken cancellation = default);

    Task StopAsync();
}
