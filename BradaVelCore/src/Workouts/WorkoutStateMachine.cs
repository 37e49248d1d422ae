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

/// <summary>
/// Maps elapsed time onto a workout's intervals. An interval covers the seconds from its start up to,
/// not including, its end, so a jump to an interval's start (a skip) already shows that interval.
/// </summary>
public sealed class WorkoutStateMachine(WorkoutDefinition workout)
{
    public bool IsFreeRide => workout.IsFreeRide;

    /// <summary>A free ride has no interval, target or countdown; only its time runs.</summary>
    public WorkoutProgress ProgressAtElapsed(int elapsedSeconds, WorkoutState state)
    {
        if (IsFreeRide)
        {
            return new WorkoutProgress { TotalElapsedSeconds = elapsedSeconds, State = state };
        }

        int index = IntervalIndexAtElapsed(elapsedSeconds);
        WorkoutIntervalDef interval = workout.Intervals[index];
        int end = StartSecondsOfInterval(index) + interval.DurationSeconds;
        return new WorkoutProgress
        {
            TargetPowerWatts = interval.TargetPowerWatts,
            TotalElapsedSeconds = elapsedSeconds,
            IntervalRemainingSeconds = Math.Max(0, end - elapsedSeconds),
            CurrentIntervalIndex = index,
            TotalIntervals = workout.Intervals.Length,
            CurrentIntervalName = interval.Name,
            State = state,
        };
    }

    /// <summary>A free ride never completes by itself; the rider stops it.</summary>
    public bool IsCompleteAtElapsed(int elapsedSeconds) =>
        !IsFreeRide && elapsedSeconds >= workout.TotalDurationSeconds;

    /// <summary>Past the end the last interval stays current, so the final second keeps its target.</summary>
    public int IntervalIndexAtElapsed(int elapsedSeconds)
    {
        int index = 0;
        int end = workout.Intervals.Length > 0 ? workout.Intervals[0].DurationSeconds : 0;
        while (index < workout.Intervals.Length - 1 && elapsedSeconds >= end)
        {
            index++;
            end += workout.Intervals[index].DurationSeconds;
        }
        return index;
    }

    public int StartSecondsOfInterval(int index) => workout.Intervals.Take(index).Sum(i => i.DurationSeconds);
}
