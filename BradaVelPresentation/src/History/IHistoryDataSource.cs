using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Core.Fit;

namespace BradaVel.Presentation.History;

/// <summary>
/// The read/delete side the history screen needs, seamed so the view model is
/// testable and the host can swap a real sync-backed source in later.
/// </summary>
public interface IHistoryDataSource
{
    /// <summary>The local profile row, or null before onboarding finishes.</summary>
    UserProfile? Profile { get; }

    /// <summary>
    /// Every ride, plus the load outcome: null rides means the load itself
    /// failed (server unreachable with nothing cached, or session expired),
    /// with the reason, so the screen can tell the rider what happened instead
    /// of sounding like they have no rides. Empty rides are real and the
    /// screen says so.
    /// </summary>
    Task<(IReadOnlyList<Ride>? Rides, HistoryLoadOutcome Outcome)> LoadAsync(
        CancellationToken cancellation = default);

    /// <summary>One ride, or null.</summary>
    Task<Ride?> LoadAsync(string rideId, CancellationToken cancellation = default);

    /// <summary>Deletes the ride. True on success.</summary>
    Task<bool> DeleteAsync(string rideId, CancellationToken cancellation = default);

    /// <summary>Saves a course. True on success.</summary>
    Task<bool> SaveCourseAsync(Course course, CancellationToken cancellation = default);

    /// <summary>The local ride-import sink, or null when unavailable (tests, spikes).</summary>
    public IRideWriting? RideWriter => null;
}
