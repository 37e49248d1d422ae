namespace BradaVel.Core.Workouts;

/// <summary>One recorded second of a ride.</summary>
public sealed record RecordedDataPoint(
    long TimestampMillis,
    int ElapsedSeconds,
    int PowerWatts,
    int HeartRate,
    int Cadence,
    int TargetWatts);

/// <summary>Records one point per elapsed second from the latest sensor readings.</summary>
public sealed class RecordingSampler(long startEpochMillis, int? maxSamples, int staleAfterSeconds)
{
    public IReadOnlyList<RecordedDataPoint> Samples => throw new NotImplementedException();

    public void Update(int powerWatts, int heartRate, int cadence) => throw new NotImplementedException();

    public void SampleUpTo(int elapsedSeconds, int targetWatts) => throw new NotImplementedException();
}

/// <summary>TSS, intensity factor and work of a ride or a planned workout.</summary>
public sealed record WorkoutMetrics(double Tss, double IntensityFactor, double Kilojoules, int NormalizedPowerWatts);

public static class WorkoutDefinitionMetrics
{
    public static WorkoutMetrics PlannedMetrics(WorkoutDefinition workout) => throw new NotImplementedException();
}

public static class LiveWorkoutEnergy
{
    public static int Tss(IReadOnlyList<RecordedDataPoint> samples, int ftpWatts) => throw new NotImplementedException();

    public static int Kilojoules(IReadOnlyList<RecordedDataPoint> samples) => throw new NotImplementedException();
}

public static class RideSaveDecision
{
    public static bool ShouldAutoSave(WorkoutDefinition workout, WorkoutProgress? progress) => throw new NotImplementedException();
}

public sealed record FtpTestResult
{
    public FtpTestKind Kind { get; init; }
    public int OldFtp { get; init; }
    public int NewFtp { get; init; }
}

public static class FtpEstimator
{
    public static int? Estimate(FtpTestKind kind, IReadOnlyList<RecordedDataPoint> samples, WorkoutDefinition workout) => throw new NotImplementedException();
}
