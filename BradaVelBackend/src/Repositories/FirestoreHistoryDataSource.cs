namespace BradaVel.Backend.Repositories;

using BradaVel.Backend.Firestore;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Core.Fit;
using BradaVel.Presentation.History;

/// <summary>The cloud ride-history store behind the History page's <see cref="IHistoryDataSource" />
/// — backend-free in the presentation layer. The profile is supplied by the caller, so the page
/// shows the signed-in athlete's current profile.</summary>
/// <remarks>Course saves write the per-user overlay (<see cref="UserCourseRepository" />).</remarks>
public sealed class FirestoreHistoryDataSource : IHistoryDataSource
{
    private readonly RideRepository rides;
    private readonly UserCourseRepository courses;
    /// <summary>
    /// The profile is read through a delegate on every access, so a profile edit shows without
    /// rebuilding this source.
    /// </summary>
    private readonly Func<UserProfile> profile;
    private readonly Func<DateTimeOffset> clock;

    public FirestoreHistoryDataSource(RideRepository rides, UserCourseRepository courses, Func<UserProfile> profile, Func<DateTimeOffset> clock)
    {
        this.rides = rides;
        this.courses = courses;
        this.profile = profile;
        this.clock = clock;
        // The merge and import sessions write into the same repository this page lists, so a
        // reload shows their rides.
        this.RideWriter = new RepositoryRideWriter(this.rides);
    }

    /// <inheritdoc />
    public UserProfile Profile => this.profile();

    /// <summary>The cloud ride sink (<see cref="IRideWriting" />) the merge and import sessions
    /// write into — the same ride store this page lists.</summary>
    public IRideWriting RideWriter { get; }

    /// <inheritdoc />
    public async Task<(IReadOnlyList<Ride>? Rides, HistoryLoadOutcome Outcome)> LoadAsync(CancellationToken cancellation = default)
    {
        var result = await this.rides.LoadAllAsync(cancellation);
        // A cached read still returns the rides but marks the page OkFromCache; any failure gives
        // no rides and a mapped outcome.
        return result.Succeeded ? (result.Value!.Value, result.Value.Freshness is Freshness.Cached ? HistoryLoadOutcome.OkFromCache : HistoryLoadOutcome.Ok) : (null, Map(result.Outcome));
    }

    /// <inheritdoc />
    public async Task<Ride?> LoadAsync(string rideId, CancellationToken cancellation = default)
        => (await this.rides.LoadAsync(rideId, cancellation)).Value;

    /// <inheritdoc />
    public async Task<bool> DeleteAsync(string rideId, CancellationToken cancellation = default)
        => (await this.rides.DeleteAsync(rideId, cancellation)).Succeeded;

    /// <inheritdoc />
    public async Task<bool> SaveCourseAsync(Course course, CancellationToken cancellation = default)
        => (await this.courses.SaveAsync(course, this.clock().ToUnixTimeMilliseconds(), cancellation)).Succeeded;

    /// <summary>
    /// Unauthenticated and PermissionDenied both show as signed out; anything else not offline is
    /// Error.
    /// </summary>
    private static HistoryLoadOutcome Map(FirestoreOutcome outcome) => outcome switch
    {
        FirestoreOutcome.Offline => HistoryLoadOutcome.Offline,
        FirestoreOutcome.Unauthenticated or FirestoreOutcome.PermissionDenied => HistoryLoadOutcome.SignedOut,
        _ => HistoryLoadOutcome.Error,
    };
}
