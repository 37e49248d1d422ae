namespace BradaVel.Presentation.History;

/// <summary>The load's outcome, which the window renders: from cache against now, signed out
/// instead of an empty list, offline instead of a swallowed failure.</summary>
public enum HistoryLoadOutcome
{
    /// <summary>
    /// Ok is a fresh load; every other value tells the window why data is stale or missing.
    /// </summary>
    Ok,
    OkFromCache,
    Offline,
    SignedOut,
    Error
}
