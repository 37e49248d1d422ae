namespace BradaVel.Core.Workouts;

public enum WorkoutState
{
    Riding,
    Paused,
    Done,
}

/// <summary>Where a ride stands at one elapsed second.</summary>
public sealed class WorkoutProgress
{
    public int TargetPowerWatts { get; init; }
    public int TotalElapsedSeconds { get; init; }
    public int IntervalRemainingSeconds { get; init; }
    public int CurrentIntervalIndex { get; init; }
    public int TotalIntervals { get; init; }
    public string CurrentIntervalName { get; init; } = string.Empty;
    public WorkoutState State { get; init; }
}

/// <summary>Maps elapsed time onto a workout's intervals.</summary>
public sealed class WorkoutStateMachine(WorkoutDefinition workout)
{
    public bool IsFreeRide => workout.IsFreeRide;

    public WorkoutProgress ProgressAtElapsed(int elapsedSeconds, WorkoutState state) => throw new NotImplementedException();

    public bool IsCompleteAtElapsed(int elapsedSeconds) => throw new NotImplementedException();

    public int IntervalIndexAtElapsed(int elapsedSeconds) => throw new NotImplementedException();

    public int StartSecondsOfInterval(int index) => throw new NotImplementedException();
}
