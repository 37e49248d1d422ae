/*
 * Reads, writes and deletes the signed-in user's saved workouts in Firestore, keeping an optional
 * local document cache and an optional pending-write queue in step. Each call first gets the user
 * id from the supplied delegate and stops with Unauthenticated when it is null. Successful live
 * calls update the cache. On an Offline outcome, reads fall back to the cache, while saves and
 * deletes go to the queue and are reported as Ok.
 */
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;

namespace BradaVel.Backend.Repositories;

/// <summary>Saved workouts under <c>users/{uid}/savedWorkouts</c>.</summary>
public sealed class SavedWorkoutRepository
{
    private const string Collection = "savedWorkouts";
    private readonly FirestoreRestClient firestore;
    /// <summary>
    /// The delegate is called on every operation rather than once, so the repository follows
    /// sign-in changes; null means no user.
    /// </summary>
    private readonly Func<string?> currentUserId;
    /// <summary>
    /// Both are optional; without them, Offline outcomes are returned to the caller unchanged.
    /// </summary>
    private readonly IDocumentCache? cache;
    private readonly IPendingWriteStore? pending;

    public SavedWorkoutRepository(FirestoreRestClient firestore, Func<string?> currentUserId,
        IDocumentCache? cache = null, IPendingWriteStore? pending = null)
    {
        this.firestore = firestore;
        this.currentUserId = currentUserId;
        this.cache = cache;
        this.pending = pending;
    }

    /// <summary>
    /// ftpWatts is passed through to decoding so every returned workout is rebuilt against that FTP
    /// value.
    /// </summary>
    public async Task<FirestoreResult<Loaded<List<WorkoutDefinition>>>> LoadAllAsync(int ftpWatts, CancellationToken cancellation = default)
    {
        var uid = currentUserId();
        if (uid is null) return new(null, FirestoreOutcome.Unauthenticated);
        var path = "users/" + uid + "/" + Collection;
        var live = await firestore.ListAsync(path, 300, cancellation);
        if (live.Succeeded)
        {
            // The whole cached collection is replaced, so documents removed on the server also
            // disappear locally.
            cache?.Replace(uid, Collection, live.Value!);
            return new(new(Decode(live.Value!, ftpWatts), Freshness.Live), FirestoreOutcome.Ok);
        }
        if (live.Outcome == FirestoreOutcome.Offline && cache is not null)
        {
            var cached = cache.Read(uid, Collection);
            // An empty cache counts as a miss and falls through to returning the Offline outcome
            // with its raw error.
            if (cached.Count > 0) return new(new(Decode(cached, ftpWatts), Freshness.Cached), FirestoreOutcome.Ok);
        }
        return new(null, live.Outcome, live.RawError);
    }

    /// <summary>Write a saved workout. Local-first: when offline the write is queued.</summary>
    public async Task<FirestoreResult<bool>> SaveAsync(WorkoutDefinition workout, long savedAtMillis, CancellationToken cancellation = default)
    {
        var uid = currentUserId();
        if (uid is null) return new(false, FirestoreOutcome.Unauthenticated);
        var fields = SavedWorkoutWire.ToFields(workout, savedAtMillis);
        var outcome = await firestore.SetAsync($"users/{uid}/{Collection}/{workout.Id}", fields, cancellation);
        // The cache is written only after the server accepts the write.
        if (outcome.Succeeded) { cache?.Put(uid, Collection, new(workout.Id, fields)); return outcome; }
        if (outcome.Outcome == FirestoreOutcome.Offline && pending is not null)
        {
            pending.Enqueue(uid, Collection, workout.Id, fields);
            cache?.Put(uid, Collection, new(workout.Id, fields));
            // A queued write reports success, and the cache entry lets an offline LoadAllAsync
            // show the workout before it syncs.
            return new(true, FirestoreOutcome.Ok);
        }
        return outcome;
    }

    /// <summary>Delete a saved workout from Firestore (same local-first queueing as <see cref="SaveAsync"/>).</summary>
    public async Task<FirestoreResult<bool>> DeleteAsync(string workoutId, CancellationToken cancellation = default)
    {
        var uid = currentUserId();
        if (uid is null) return new(false, FirestoreOutcome.Unauthenticated);
        var outcome = await firestore.DeleteAsync($"users/{uid}/{Collection}/{workoutId}", cancellation);
        if (outcome.Succeeded) cache?.Remove(uid, Collection, workoutId);
        if (outcome.Outcome == FirestoreOutcome.Offline && pending is not null)
        {
            // The delete is queued and the cache entry is dropped, so offline reads stop listing
            // the workout at once.
            pending.EnqueueDelete(uid, Collection, workoutId);
            cache?.Remove(uid, Collection, workoutId);
            return new(true, FirestoreOutcome.Ok);
        }
        return outcome;
    }

    /// <summary>
    /// Documents that FromFields cannot turn into a workout are dropped, and the rest are sorted
    /// newest savedAtMillis first, with a missing value read as 0. For example, values 200, missing
    /// and 100 give the order 200, 100, 0.
    /// </summary>
    private static List<WorkoutDefinition> Decode(IReadOnlyList<FirestoreDocument> documents, int ftpWatts) =>
        documents.Select(d => (
            workout: SavedWorkoutWire.FromFields(d.Id, d.Fields, ftpWatts),
            savedAt: FirestoreValue.Int64(FirestoreValue.Get(d.Fields, "savedAtMillis")) ?? 0L))
            .Where(x => x.workout is not null)
            .OrderByDescending(x => x.savedAt)
            .Select(x => x.workout!.WithFtp(ftpWatts))
            .ToList();
}
