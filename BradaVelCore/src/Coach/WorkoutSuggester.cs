using System.Globalization;
using BradaVel.Core.Workouts;

namespace BradaVel.Core.Coach;

/// <summary>A workout suggested from today's form.</summary>
public sealed record WorkoutSuggestion(PowerZone Focus, int DurationMinutes, string Rationale);

public static class WorkoutSuggester
{
    /// <summary>
    /// Form (TSB) picks the focus: deep fatigue asks for recovery, some fatigue for endurance, a
    /// balanced rider for threshold and a fresh one for VO2max. With no rides there is no form to
    /// read, so the first ride is an easy endurance one.
    /// </summary>
    public static WorkoutSuggestion Suggest(double tsb, bool hasRides)
    {
        var form = Math.Round(tsb, MidpointRounding.AwayFromZero).ToString("+0;-0;0", CultureInfo.InvariantCulture);
        return (hasRides, tsb) switch
        {
            (false, _) => new(PowerZone.Endurance, 45, "No rides yet: an easy endurance ride finds your legs and starts your fitness line."),
            (_, < -25) => new(PowerZone.Recovery, 30, $"Form {form}: fatigue is high, so an easy spin lets the training sink in."),
            (_, < -10) => new(PowerZone.Endurance, 60, $"Form {form}: you carry some fatigue, so steady endurance builds fitness without digging deeper."),
            (_, <= 5) => new(PowerZone.Threshold, 60, $"Form {form}: balanced, a good day for threshold work."),
            _ => new(PowerZone.VO2Max, 45, $"Form {form}: you are fresh, so use it for hard VO2max intervals."),
        };
    }
}

public static class SuggestedWorkoutBuilder
{
    /// <summary>
    /// A 10-minute warm-up, the focus as a main set and a 5-minute cool-down, bound to the rider's
    /// FTP. Steady focuses are one block; the others repeat an effort and its recovery, and the
    /// minutes that do not fit a whole repeat lengthen the warm-up.
    /// </summary>
    public static WorkoutDefinition Build(PowerZone focus, int durationMinutes, int ftpWatts)
    {
        var (name, workPercent, workMinutes, restMinutes) = focus switch
        {
            PowerZone.Recovery => ("Recovery spin", 50f, 0, 0),
            PowerZone.Endurance => ("Endurance ride", 65f, 0, 0),
            PowerZone.Tempo => ("Tempo blocks", 85f, 10, 5),
            PowerZone.Threshold => ("Threshold intervals", 100f, 8, 4),
            PowerZone.VO2Max => ("VO2max intervals", 115f, 3, 3),
            _ => ("Anaerobic efforts", 130f, 1, 2),
        };
        var main = Math.Max(durationMinutes - 15, 1);
        var repeats = workMinutes == 0 ? 0 : main / (workMinutes + restMinutes);
        var intervals = new List<WorkoutIntervalDef>();
        if (repeats == 0)
        {
            intervals.Add(Step("Warm-up", 10, 55));
            intervals.Add(Step(name, main, workPercent));
        }
        else
        {
            intervals.Add(Step("Warm-up", 10 + main - repeats * (workMinutes + restMinutes), 55));
            for (var i = 1; i <= repeats; i++)
            {
                intervals.Add(Step(string.Create(CultureInfo.InvariantCulture, $"Effort {i}"), workMinutes, workPercent));
                intervals.Add(Step("Recover", restMinutes, 50));
            }
        }
        intervals.Add(Step("Cool-down", 5, 50));
        return new WorkoutDefinition
        {
            Name = name,
            Intervals = [.. intervals],
        }.WithFtp(ftpWatts);
    }

    private static WorkoutIntervalDef Step(string name, int minutes, float percentFtp) =>
        new() { Name = name, DurationSeconds = minutes * 60, TargetPowerPercentFtp = percentFtp };
}
