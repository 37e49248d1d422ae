using BradaVel.Core.Workouts;

namespace BradaVel.Core.Plan;

public enum PlanGoal
{
    Endurance,
    Ftp,
    Climbing,
    GranFondo,
}

public enum PlanIntensity
{
    Easy,
    Balanced,
    Hard,
}

public enum PlanStatus
{
    Active,
    Abandoned,
    Completed,
}

/// <summary>What built the plan: the plan wizard, the rolling week coach, or the big-ride coach.</summary>
public enum PlanKind
{
    Plan,
    RollingWeek,
    BigRide,
}

/// <summary>The ride a big-ride plan builds up to.</summary>
public sealed class PlanEvent
{
    public long DateMillis { get; init; }
    public string Summary { get; init; } = string.Empty;

    /// <summary>The route's elevation profile, in metres.</summary>
    public IReadOnlyList<double> Profile { get; init; } = [];
}

/// <summary>One session of a plan on its day.</summary>
public sealed record ScheduledWorkout
{
    public string Id { get; init; } = string.Empty;

    /// <summary>0-based week of the plan.</summary>
    public int WeekIndex { get; init; }
    public long ScheduledDateMillis { get; init; }
    public WorkoutDefinition Workout { get; init; } = new();

    /// <summary>The ride that completed this session; null while it is due.</summary>
    public string? CompletedRideId { get; init; }
    public bool Skipped { get; init; }
}

/// <summary>A training plan as stored in <c>users/{uid}/trainingPlans/{id}</c>.</summary>
public sealed class TrainingPlan
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public PlanGoal Goal { get; set; }
    public PlanIntensity Intensity { get; set; }
    public int Weeks { get; set; }
    public int DaysPerWeek { get; set; }
    public int FtpAtStart { get; set; }
    public long StartedAtMillis { get; set; }
    public PlanStatus Status { get; set; }
    public IReadOnlyList<ScheduledWorkout> ScheduledWorkouts { get; set; } = [];
    public PlanKind Kind { get; set; }
    public PlanEvent? Event { get; set; }
}
