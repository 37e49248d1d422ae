namespace BradaVel.Core.Workouts;

/// <summary>The power zones, by percent of FTP (Coggan's seven-zone model, top two merged).</summary>
public enum PowerZone
{
    Recovery,
    Endurance,
    Tempo,
    Threshold,
    VO2Max,
    Anaerobic,
}

public static class PowerZones
{
    /// <summary>The zone a target falls in: up to 55 % recovery, 75 % endurance, 90 % tempo, 105 % threshold, 120 % VO2max.</summary>
    public static PowerZone Of(double percentFtp) => percentFtp switch
    {
        <= 55 => PowerZone.Recovery,
        <= 75 => PowerZone.Endurance,
        <= 90 => PowerZone.Tempo,
        <= 105 => PowerZone.Threshold,
        <= 120 => PowerZone.VO2Max,
        _ => PowerZone.Anaerobic,
    };
}

/// <summary>The FTP tests a workout can be.</summary>
public enum FtpTestKind
{
    /// <summary>A 20-minute all-out effort; FTP is 95 % of its average.</summary>
    TwentyMinute,
    /// <summary>A ramp in one-minute steps to exhaustion; FTP is 75 % of the best minute.</summary>
    Ramp,
}

/// <summary>One step of a workout: a duration at a target in percent of FTP.</summary>
public sealed record WorkoutIntervalDef
{
    public string Name { get; init; } = string.Empty;
    public int DurationSeconds { get; init; }
    public float TargetPowerPercentFtp { get; init; }

    /// <summary>The target bound to an FTP by <see cref="WorkoutDefinition.WithFtp"/>; 0 until then.</summary>
    public int TargetPowerWatts { get; init; }

    public PowerZone Zone => PowerZones.Of(TargetPowerPercentFtp);
}

/// <summary>A structured workout, or a free ride when it has no intervals.</summary>
public sealed record WorkoutDefinition
{
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public string? Description { get; init; }
    public WorkoutIntervalDef[] Intervals { get; init; } = [];

    /// <summary>Set for an FTP test, whose ride estimates a new FTP.</summary>
    public FtpTestKind? FtpTest { get; init; }

    public bool IsFreeRide => Intervals.Length == 0;

    public int TotalDurationSeconds => Intervals.Sum(i => i.DurationSeconds);

    /// <summary>A copy whose interval targets are bound to watts at this FTP.</summary>
    public WorkoutDefinition WithFtp(int ftpWatts) => this with
    {
        Intervals = [.. Intervals.Select(i => i with
        {
            TargetPowerWatts = (int)Math.Round(i.TargetPowerPercentFtp * ftpWatts / 100.0, MidpointRounding.AwayFromZero),
        })],
    };
}
