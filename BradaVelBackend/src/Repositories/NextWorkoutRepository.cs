using BradaVel.Backend.Firestore;
using BradaVel.Core.Data;
using BradaVel.Presentation.NextWorkouts;

namespace BradaVel.Backend.Repositories;

/// <summary>
/// Queues a ride on a device: one document the app reads when a session is due.
///
/// <para><b>One slot, not a list.</b> Queueing replaces what was there; <see cref="QueueReplacingAsync"/> hands the
/// replaced ride back so it can be restored, but the slot itself holds exactly one ride.</para>
/// </summary>
public sealed class NextWorkoutRepository : INextWorkoutStore
{
    private readonly FirestoreRestClient _firestore;
    private readonly Func<string?> _currentUserId;

    public NextWorkoutRepository(FirestoreRestClient firestore, Func<string?> currentUserId)
    { _firestore = firestore; _currentUserId = currentUserId; }

    public async Task<NextWorkout?> LoadAsync(CancellationToken cancellation = default)
    {
        // The user id is read on every call, not kept, so a sign-out or a switch of account takes
        // effect at once.
        string? uid = _currentUserId();
        if (uid is null) return null;
        FirestoreResult<FirestoreDocument> result = await _firestore.GetAsync(Path(uid), cancellation);
        // Missing, offline, unreadable: the same answer as signed out — nothing queued.
        return result.Succeeded ? NextWorkout.FromDocument(result.Value.Fields) : null;
    }

    public async Task<bool> QueueAsync(NextWorkout workout, CancellationToken cancellation = default)
    {
        string? uid = _currentUserId();
        if (uid is null) return false;
        FirestoreResult<bool> result = await _firestore.SetAsync(Path(uid), workout.ToFirestoreData(), cancellation);
        return result.Succeeded;
    }

    public async Task<(bool Written, NextWorkout? Displaced)> QueueReplacingAsync(
        NextWorkout workout, CancellationToken cancellation = default)
    {
        // Read first, write second. This is not a transaction: another device could queue between the two and be
        // replaced without having been seen. One slot means last queue wins.
        NextWorkout? displaced = await LoadAsync(cancellation);
        bool saved = await QueueAsync(workout, cancellation);
        // The displaced ride is handed back only when the write landed; after a failed write the
        // slot still holds it, so there is nothing to restore.
        return (saved, saved ? displaced : null);
    }

    /// <summary>
    /// Restoring "nothing" means clearing the slot, which puts back the empty state that was there
    /// before the queue.
    /// </summary>
    public Task<bool> RestoreAsync(NextWorkout? displaced, CancellationToken cancellation = default)
        => displaced is null ? ClearAsync(cancellation) : QueueAsync(displaced, cancellation);

    public async Task<bool> ClearAsync(CancellationToken cancellation = default)
    {
        string? uid = _currentUserId();
        if (uid is null) return false;
        FirestoreResult<bool> result = await _firestore.DeleteAsync(Path(uid), cancellation);
        // An already-missing document counts as cleared, so clearing an empty slot twice still
        // reports success.
        return result.Succeeded || result.Outcome == FirestoreOutcome.Missing;
    }

    public async Task<bool> ClearIfStillAsync(string workoutId, CancellationToken cancellation = default)
    {
        // Clears only when the queued workout is still the given one, so a ride queued in the meantime is kept.
        // A read, then a delete — the same non-transaction shape `QueueReplacingAsync` accepts.
        //
        // Signed out or offline reads back as "nothing queued" (`LoadAsync`), so nothing is cleared.
        NextWorkout? queued = await LoadAsync(cancellation);
        // The short-circuit means no delete is sent unless the read found the same workout id.
        return queued is not null && queued.WorkoutId == workoutId && await ClearAsync(cancellation);
    }

    /// <summary>
    /// Every user has exactly one document at this path, which is what makes the slot hold a single
    /// ride.
    /// </summary>
    private static string Path(string uid) => $"users/{uid}/training/nextWorkout";
}
