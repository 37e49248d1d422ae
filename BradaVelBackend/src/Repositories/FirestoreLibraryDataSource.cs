namespace BradaVel.Backend.Repositories;

using BradaVel.Backend.Firestore;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Library;

/// <summary>The Workouts library over the bundled catalogue and the athlete's saved workouts, with
/// the entitlement beside them. The athlete's FTP scales the targets, so the watt chips match the
/// rider's own zones.</summary>
public sealed class FirestoreLibraryDataSource : ILibraryDataSource
{
    private readonly BundledWorkoutCatalog catalog;
    private readonly SavedWorkoutRepository saved;
    private readonly EntitlementRepository entitlements;
    private readonly Func<DateTimeOffset> clock;

    public FirestoreLibraryDataSource(BundledWorkoutCatalog catalog, SavedWorkoutRepository saved, EntitlementRepository entitlements, Func<DateTimeOffset> clock)
    {
        this.catalog = catalog;
        this.saved = saved;
        this.entitlements = entitlements;
        this.clock = clock;
    }

    /// <inheritdoc />
    public async Task<(LibraryContent? Content, LibraryLoadOutcome Outcome)> LoadAsync(int ftpWatts, CancellationToken cancellation = default)
    {
        // The three reads start together and are awaited as one, so the load waits on the slowest
        // of them.
        var catalogTask = this.catalog.WorkoutsAsync(ftpWatts, cancellation);
        var savedTask = this.saved.LoadAllAsync(ftpWatts, cancellation);
        var entitlementTask = this.entitlements.LoadAsync(cancellation);
        await Task.WhenAll(catalogTask, savedTask, entitlementTask);

        var saved = savedTask.Result;
        // Only the saved-workout read decides failure; the catalogue and entitlement results are
        // used as returned.
        if (!saved.Succeeded)
        {
            return (null, Map(saved.Outcome));
        }

        // An empty catalogue counts as a failed bundled read. If the saved list is empty too, the
        // page reports Offline rather than an empty library.
        var bundledReadFailed = catalogTask.Result.Count == 0;
        if (bundledReadFailed && saved.Value!.Value.Count == 0)
        {
            return (null, LibraryLoadOutcome.Offline); // an honest offline - not an empty library
        }

        // OkFromCache follows the saved workouts only, since they alone carry a freshness.
        var stale = saved.Value!.Freshness == Freshness.Cached;
        return (new LibraryContent(catalogTask.Result, saved.Value.Value, entitlementTask.Result, stale), stale ? LibraryLoadOutcome.OkFromCache : LibraryLoadOutcome.Ok);
    }

    /// <inheritdoc />
    public async Task<bool> SaveAsync(WorkoutDefinition workout, CancellationToken cancellation = default)
        => (await this.saved.SaveAsync(workout, this.clock().ToUnixTimeMilliseconds(), cancellation)).Succeeded;

    /// <inheritdoc />
    public async Task<bool> DeleteAsync(string workoutId, CancellationToken cancellation = default)
        => (await this.saved.DeleteAsync(workoutId, cancellation)).Succeeded;

    private static LibraryLoadOutcome Map(FirestoreOutcome outcome) => outcome switch
    {
        FirestoreOutcome.Offline => LibraryLoadOutcome.Offline,
        FirestoreOutcome.Unauthenticated or FirestoreOutcome.PermissionDenied => LibraryLoadOutcome.SignedOut,
        _ => LibraryLoadOutcome.Error,
    };
}
