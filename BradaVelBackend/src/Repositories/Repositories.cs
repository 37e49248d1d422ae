namespace BradaVel.Backend.Repositories;

/// <summary>
/// Tells the caller whether the data may be stale.
/// </summary>
public enum Freshness
{
    /// <summary>Served from Firestore and reconciled into the cache.</summary>
    Live,

    /// <summary>Firestore unreachable: served from the durable SQLite cache.</summary>
    Cached,
}

public enum HomeLoadOutcome
{
    Ok,
    /// <summary>
    /// Data loaded, but from the local cache rather than live.
    /// </summary>
    OkFromCache,
    Offline,
    SignedOut,
    Error,
}
