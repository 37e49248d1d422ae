namespace BradaVel.Backend.Repositories;

using BradaVel.Backend.Firestore;

/// <summary>
/// Raised when Firestore genuinely could not answer and nothing usable was cached -
/// say no once, with the reason preserved.
/// </summary>
public sealed class FirestoreUnavailableException(FirestoreOutcome outcome)
    : Exception($"Firestore unavailable: {outcome}")
{
    /// <summary>What the transport reported, for example
    /// <see cref="FirestoreOutcome.Offline"/>.</summary>
    public FirestoreOutcome Outcome { get; } = outcome;
}
