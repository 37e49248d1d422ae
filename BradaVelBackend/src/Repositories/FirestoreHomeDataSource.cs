namespace BradaVel.Backend.Repositories;

using BradaVel.Backend.Firestore;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Presentation.Home;
using BradaVel.Presentation.NextWorkouts;

/// <summary>The Home page's data over the cloud store, behind the backend-free
/// <see cref="IHomeDataSource" /> — built by one awaited load that gathers the profile, the rides,
/// the active plan, the queued workout and the entitlement.</summary>
public sealed class FirestoreHomeDataSource : IHomeDataSource
{
    public FirestoreHomeDataSource(UserProfile profile, IReadOnlyList<Ride> rides, TrainingPlan? activePlan = null, NextWorkout? queued = null, bool isPro = false)
    {
        this.Profile = profile;
        this.Rides = rides;
        this.ActivePlan = activePlan;
        this.Queued = queued;
        this.IsPro = isPro;
    }

    /// <inheritdoc />
    public UserProfile Profile { get; }

    /// <inheritdoc />
    public IReadOnlyList<Ride> Rides { get; }

    /// <inheritdoc />
    public TrainingPlan? ActivePlan { get; }

    /// <inheritdoc />
    public NextWorkout? Queued { get; }

    /// <inheritdoc />
    public bool IsPro { get; }

    /// <summary>Loads the athlete's profile and ride history and builds the Home page's data source.</summary>
    public static async Task<(FirestoreHomeDataSource? Home, HomeLoadOutcome Outcome)> LoadAsync(
        UserProfileRepository profiles,
        RideRepository rides,
        TrainingPlanRepository? plans = null,
        INextWorkoutStore? nextWorkouts = null,
        EntitlementRepository? entitlements = null,
        CancellationToken cancellation = default)
    {
        // Only the profile and ride reads can fail the page; the plan, queue and entitlement reads
        // never turn it into an error state.
        var profile = await profiles.LoadAsync(cancellation);
        if (!profile.Succeeded)
        {
            return (null, Map(profile.Outcome));
        }

        var history = await rides.LoadAllAsync(cancellation);
        if (!history.Succeeded)
        {
            return (null, Map(history.Outcome));
        }

        // OkFromCache if either the profile or the rides came from cache, even when the other read
        // was fresh.
        var stale = profile.Value!.Freshness == Freshness.Cached || history.Value!.Freshness == Freshness.Cached;
        TrainingPlan? plan = null;
        if (plans is not null)
        {
            var active = await plans.LoadActiveAsync(profile.Value.Value.FtpWatts, cancellation);
            // A failed plan read shows as no active plan rather than an error.
            plan = active.Succeeded ? active.Value!.Value : null;
        }

        var queued = nextWorkouts is null ? null : await nextWorkouts.LoadAsync(cancellation);
        // With no entitlement repository the athlete is never Pro.
        var isPro = entitlements is not null && (await entitlements.LoadAsync(cancellation)).IsPro;
        return (new FirestoreHomeDataSource(profile.Value.Value, history.Value!.Value, plan, queued, isPro), stale ? HomeLoadOutcome.OkFromCache : HomeLoadOutcome.Ok);
    }

    /// <summary>
    /// Both auth failures show as signed out; anything else not offline is Error.
    /// </summary>
    private static HomeLoadOutcome Map(FirestoreOutcome outcome) => outcome switch
    {
        FirestoreOutcome.Unauthenticated => HomeLoadOutcome.SignedOut,
        FirestoreOutcome.Offline => HomeLoadOutcome.Offline,
        FirestoreOutcome.PermissionDenied => HomeLoadOutcome.SignedOut,
        _ => HomeLoadOutcome.Error,
    };
}
