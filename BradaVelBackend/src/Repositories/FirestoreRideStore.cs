using BradaVel.Backend.Firestore;
using BradaVel.Core.Data;
using BradaVel.Presentation.Riding;

namespace BradaVel.Backend.Repositories;

/// <summary>
/// The riding presenter's <see cref="IRideStore"/> on top of the repositories.
///
/// <para>The riding view models sit in <c>Presentation</c>, which knows nothing of <c>Backend</c>, so this adapter
/// lives on the host side and maps the repositories' richer outcomes onto the ones a ride save or a profile update
/// can have: saved, queued, signed out, or failed.</para></summary>
public sealed class FirestoreRideStore : IRideStore
{
    private readonly RideRepository _rides;
    private readonly UserProfileRepository _profiles;
    private readonly TrainingPlanRepository? _plans;

    /// <summary>
    /// The plan repository is optional; without it, rides are saved but never linked to a plan
    /// session.
    /// </summary>
    public FirestoreRideStore(RideRepository rides, UserProfileRepository profiles,
                              TrainingPlanRepository? plans = null)
    { _rides = rides; _profiles = profiles; _plans = plans; }

    public async Task<RideStoreOutcome> SaveAsync(Ride ride, CancellationToken cancellation = default)
    {
        FirestoreResult<RideSaved> result = await _rides.SaveAsync(ride, cancellation);
        if (!result.Succeeded) return Map(result.Outcome);

        if (_plans is not null)
        {
            // Linking the ride to a plan session must never lose the ride: it is already saved, so a failure here
            // is swallowed.
            try { await _plans.LinkRideAsync(ride with { Id = result.Value.Id }, cancellation); }
            catch (Exception error) when (error is not OperationCanceledException) { }
        }
        // A ride parked offline still counts as a success here, reported as queued so the rider
        // knows it has not reached the server.
        return result.Value.Queued ? RideStoreOutcome.Queued : RideStoreOutcome.Saved;
    }

    public async Task<RideStoreOutcome> SaveFtpAsync(int ftpWatts, CancellationToken cancellation = default)
    {
        FirestoreResult<Loaded<UserProfile>> loaded = await _profiles.LoadAsync(cancellation);
        if (!loaded.Succeeded) return Map(loaded.Outcome);

        // The profile is read first and only the threshold replaced, so the other settings are
        // written back as they were loaded.
        UserProfile updated = loaded.Value.Value with { FtpWatts = ftpWatts };
        FirestoreResult<bool> saved = await _profiles.SaveSettingsAsync(updated, cancellation);
        return saved.Succeeded ? RideStoreOutcome.Saved : Map(saved.Outcome);
    }

    /// <summary>
    /// Both sign-in failures read as signed out, since either way the rider has to sign in again;
    /// every other outcome is a plain failure.
    /// </summary>
    private static RideStoreOutcome Map(FirestoreOutcome outcome) => outcome switch
    {
        FirestoreOutcome.Unauthenticated => RideStoreOutcome.SignedOut,
        FirestoreOutcome.PermissionDenied => RideStoreOutcome.SignedOut,
        _ => RideStoreOutcome.Failed,
    };
}
