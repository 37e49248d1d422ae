using BradaVel.Core.Workouts;

namespace BradaVel.Core.Debug;

/// <summary>A scripted ride for the debug menu: a workout and what should happen on it.</summary>
public sealed record RideScenario(string Id, string Name, string Description, string Expectation, WorkoutDefinition Workout);

/// <summary>
/// The debug menu's catalogue: short workouts, each built to show one behaviour of the ride and the
/// trainer, with the action to take and what a correct build does in response.
/// </summary>
public static class DebugScenarios
{
    /// <summary>Targets are bound to the rider's FTP so the expectations can name the watts the screen will show.</summary>
    public static IReadOnlyList<RideScenario> All(int ftpWatts)
    {
        int Watts(float percent) => (int)Math.Round(percent * ftpWatts / 100.0, MidpointRounding.AwayFromZero);
        return
        [
            Scenario(ftpWatts, "erg-steps", "ERG steps",
                "Ride it through; ERG stays on.",
                $"Power climbs to {Watts(90)}, {Watts(100)} and {Watts(110)} W in turn and settles inside each step's band within a few seconds.",
                ("Warm up", 60, 50), ("Step 1", 60, 90), ("Step 2", 60, 100), ("Step 3", 60, 110), ("Cool down", 60, 50)),
            Scenario(ftpWatts, "skip-interval", "Skip an interval",
                "Skip during the long middle block.",
                $"The ride jumps to the {Watts(60)} W cool-down at once and the remaining time shortens by what was skipped.",
                ("Warm up", 60, 55), ("Long block", 600, 85), ("Cool down", 60, 60)),
            Scenario(ftpWatts, "erg-off", "Trainer leaves ERG",
                "Turn ERG off part-way through, then back on.",
                $"With ERG off power wanders around 140 W whatever the {Watts(80)} W target says; back on, it returns to the target.",
                ("Tempo", 240, 80)),
            Scenario(ftpWatts, "stop-pedaling", "Stop pedaling",
                "Stop pedaling for a while, then resume.",
                $"Power and cadence fall to 0 at once; on resuming, power climbs from 0 back to {Watts(65)} W over a few seconds.",
                ("Endurance", 180, 65)),
            Scenario(ftpWatts, "hr-drop", "Heart-rate strap drops",
                "Drop the heart-rate strap, then restore it.",
                "Heart rate goes to 0 within a few seconds of the drop and comes back near its earlier value when restored.",
                ("Endurance", 180, 65)),
            Scenario(ftpWatts, "short-finish", "Short finish",
                "Ride it to the end.",
                $"After one minute at {Watts(55)} W the ride ends on its own and offers the summary.",
                ("Easy", 60, 55)),
        ];
    }

    private static RideScenario Scenario(
        int ftpWatts, string id, string name, string description, string expectation,
        params (string Name, int Seconds, float Percent)[] steps) =>
        new(id, name, description, expectation, new WorkoutDefinition
        {
            Id = $"debug-{id}",
            Name = name,
            Description = description,
            Intervals = [.. steps.Select(s => new WorkoutIntervalDef { Name = s.Name, DurationSeconds = s.Seconds, TargetPowerPercentFtp = s.Percent })],
        }.WithFtp(ftpWatts));
}

/// <summary>The actions a debug scenario can take on a live ride.</summary>
public interface IScenarioActuator
{
    void SkipInterval();
    void SetErg(bool enabled);
    void StopPedaling();
    void ResumePedaling();
    void Finish();
    void DropHeartRate();
    void RestoreHeartRate();
}
