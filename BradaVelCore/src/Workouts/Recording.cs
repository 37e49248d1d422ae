namespace BradaVel.Core.Workouts;

/// <summary>One recorded second of a ride.</summary>
public sealed record RecordedDataPoint(
    long TimestampMillis,
    int ElapsedSeconds,
    int PowerWatts,
    int HeartRate,
    int Cadence,
    int TargetWatts);

/// <summary>
/// Records one point per elapsed second from the latest sensor readings. A second is recorded at most
/// once, and seconds jumped over (a skipped interval) get no point, so the samples hold only what was
/// ridden.
/// </summary>
/// <param name="maxSamples">Null records the whole ride; otherwise recording stops at that many points.</param>
/// <param name="staleAfterSeconds">
/// Readings not renewed by <see cref="Update"/> for more recorded seconds than this are recorded as zero,
/// so a sensor that went quiet does not repeat its last value into the ride.
/// </param>
public sealed class RecordingSampler(long startEpochMillis, int? maxSamples, int staleAfterSeconds)
{
    private readonly List<RecordedDataPoint> samples = [];
    private int powerWatts;
    private int heartRate;
    private int cadence;
    private int secondsSinceUpdate;

    public IReadOnlyList<RecordedDataPoint> Samples => samples;

    public void Update(int powerWatts, int heartRate, int cadence)
    {
        (this.powerWatts, this.heartRate, this.cadence) = (powerWatts, heartRate, cadence);
        secondsSinceUpdate = 0;
    }

    /// <summary>Records the given second with the latest readings, stamped at the start plus that many seconds.</summary>
    public void SampleUpTo(int elapsedSeconds, int targetWatts)
    {
        if (samples.Count > 0 && elapsedSeconds <= samples[^1].ElapsedSeconds) return;
        if (maxSamples is { } max && samples.Count >= max) return;
        bool fresh = secondsSinceUpdate++ < staleAfterSeconds;
        samples.Add(new RecordedDataPoint(
            startEpochMillis + elapsedSeconds * 1000L,
            elapsedSeconds,
            fresh ? powerWatts : 0,
            fresh ? heartRate : 0,
            fresh ? cadence : 0,
            targetWatts));
    }
}

/// <summary>TSS, intensity factor and work (kJ) of a planned workout; TSS and kJ are whole, as shown.</summary>
public sealed record WorkoutMetrics(int Tss, double IntensityFactor, int Kilojoules);

/// <summary>
/// The usual definitions, in one place so the live, planned and saved numbers agree: normalized power is
/// the 4th root of the mean 4th power of the 30 s rolling average; IF = NP / FTP;
/// TSS = seconds × NP × IF / (FTP × 3600) × 100.
/// </summary>
internal static class TrainingStress
{
    private const int RollingSeconds = 30;

    /// <summary>One value per second; a ride shorter than the window averages what it has.</summary>
    public static double NormalizedPower(IReadOnlyList<double> perSecond)
    {
        if (perSecond.Count == 0) return 0;
        int window = Math.Min(RollingSeconds, perSecond.Count);
        double rolling = 0;
        double fourthPowers = 0;
        for (int i = 0; i < perSecond.Count; i++)
        {
            rolling += perSecond[i];
            if (i >= window) rolling -= perSecond[i - window];
            if (i >= window - 1) fourthPowers += Math.Pow(rolling / window, 4);
        }
        return Math.Pow(fourthPowers / (perSecond.Count - window + 1), 0.25);
    }

    /// <summary>Without an FTP there is no intensity, so no stress.</summary>
    public static double Tss(int seconds, double normalizedPower, double ftp) =>
        ftp > 0 ? seconds * normalizedPower * (normalizedPower / ftp) / (ftp * 3600) * 100 : 0;

    public static int Whole(double value) => (int)Math.Round(value, MidpointRounding.AwayFromZero);
}

public static class WorkoutDefinitionMetrics
{
    /// <summary>
    /// The workout ridden exactly on target. TSS and IF come from the targets in percent of FTP, so they
    /// hold at any FTP; kJ needs the targets in watts (<see cref="WorkoutDefinition.WithFtp"/>).
    /// </summary>
    public static WorkoutMetrics PlannedMetrics(WorkoutDefinition workout)
    {
        double[] percent = [.. workout.Intervals.SelectMany(i => Enumerable.Repeat((double)i.TargetPowerPercentFtp, i.DurationSeconds))];
        double normalized = TrainingStress.NormalizedPower(percent);
        return new WorkoutMetrics(
            TrainingStress.Whole(TrainingStress.Tss(percent.Length, normalized, 100)),
            normalized / 100,
            TrainingStress.Whole(workout.Intervals.Sum(i => (double)i.TargetPowerWatts * i.DurationSeconds) / 1000));
    }
}

/// <summary>The running totals the ride screen shows, from the samples so far (one per second).</summary>
public static class LiveWorkoutEnergy
{
    public static int Tss(IReadOnlyList<RecordedDataPoint> samples, int ftpWatts) =>
        TrainingStress.Whole(TrainingStress.Tss(
            samples.Count, TrainingStress.NormalizedPower([.. samples.Select(s => (double)s.PowerWatts)]), ftpWatts));

    public static int Kilojoules(IReadOnlyList<RecordedDataPoint> samples) =>
        TrainingStress.Whole(samples.Sum(s => (double)s.PowerWatts) / 1000);
}

public static class RideSaveDecision
{
    /// <summary>Five minutes: a shorter ride trains nothing and is most likely a false start.</summary>
    private const int WorthKeepingSeconds = 300;

    /// <summary>
    /// True iff the ride is worth keeping: ridden to the workout's end, or for five minutes. Anything
    /// shorter is asked about rather than put into the rider's history and training load unasked.
    /// </summary>
    public static bool ShouldAutoSave(WorkoutDefinition workout, WorkoutProgress? progress) =>
        progress is not null && progress.TotalElapsedSeconds >= (workout.IsFreeRide
            ? WorthKeepingSeconds
            : Math.Min(workout.TotalDurationSeconds, WorthKeepingSeconds));
}

public sealed record FtpTestResult
{
    public FtpTestKind Kind { get; init; }
    public int OldFtp { get; init; }
    public int NewFtp { get; init; }
}

public static class FtpEstimator
{
    /// <summary>
    /// 95 % of the best 20 minutes, or 75 % of the best minute of a ramp. Only unbroken runs of seconds
    /// count, since a window across a skipped stretch would join two different efforts. Null when the
    /// ride has no such run with power in it.
    /// </summary>
    public static int? Estimate(FtpTestKind kind, IReadOnlyList<RecordedDataPoint> samples, WorkoutDefinition workout)
    {
        (int seconds, double share) = kind == FtpTestKind.Ramp ? (60, 0.75) : (1200, 0.95);
        double best = 0;
        double sum = 0;
        for (int i = 0; i < samples.Count; i++)
        {
            sum += samples[i].PowerWatts;
            if (i >= seconds) sum -= samples[i - seconds].PowerWatts;
            if (i >= seconds - 1 && samples[i].ElapsedSeconds - samples[i - seconds + 1].ElapsedSeconds == seconds - 1)
            {
                best = Math.Max(best, sum / seconds);
            }
        }
        return best > 0 ? TrainingStress.Whole(best * share) : null;
    }
}
