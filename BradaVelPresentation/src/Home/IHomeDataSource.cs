using System.Collections.Generic;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;

namespace BradaVel.Presentation.Home;

/// <summary>The read side the Home screen needs, seamed for tests.</summary>
public interface IHomeDataSource
{
    /// <summary>The local profile row, or null before onboarding finishes.</summary>
    UserProfile? Profile { get; }

    /// <summary>Your rides, newest first.</summary>
    IReadOnlyList<Ride> Rides { get; }

    /// <summary>
    /// The active plan, or null when there is none. A default member so
    /// consumers that only read Profile/Rides need not stub it.
    /// </summary>
    public TrainingPlan? ActivePlan => null;

    /// <summary>Today's planned workout, or null when there is none.</summary>
    public NextWorkout? Queued => null;

    /// <summary>Pro gate, seamed so tests can stub it; default false.</summary>
    public bool IsPro => false;
}
