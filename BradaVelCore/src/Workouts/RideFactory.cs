using System.Text.Json;
using BradaVel.Core.Data;

namespace BradaVel.Core.Workouts;

public static class RideFactory
{
    /// <summary>
    /// The ride to save from its samples (one per recorded second), or null when there is none: a
    /// session that recorded nothing is nothing to save. No planned metrics means a free ride.
    /// </summary>
    public static Ride? MakeRide(
        string name,
        long startEpochMillis,
        int ftpWatts,
        IReadOnlyList<RecordedDataPoint> samples,
        string? planId = null,
        string? scheduledWorkoutId = null,
        WorkoutMetrics? plannedMetrics = null)
    {
        if (samples.Count == 0) return null;
        double normalized = TrainingStress.NormalizedPower([.. samples.Select(s => (double)s.PowerWatts)]);
        // A missing heart-rate strap or a coasting second reads 0 and would drag the averages down.
        int[] heartRates = [.. samples.Select(s => s.HeartRate).Where(h => h > 0)];
        int[] cadences = [.. samples.Select(s => s.Cadence).Where(c => c > 0)];
        return new Ride
        {
            Name = name,
            StartedAtMillis = startEpochMillis,
            DurationSeconds = samples.Count,
            FtpWatts = ftpWatts,
            AvgPowerWatts = TrainingStress.Whole(samples.Average(s => s.PowerWatts)),
            NormalizedPowerWatts = TrainingStress.Whole(normalized),
            MaxPowerWatts = samples.Max(s => s.PowerWatts),
            AvgHeartRate = heartRates.Length > 0 ? TrainingStress.Whole(heartRates.Average()) : 0,
            MaxHeartRate = heartRates.Length > 0 ? heartRates.Max() : 0,
            AvgCadence = cadences.Length > 0 ? TrainingStress.Whole(cadences.Average()) : 0,
            Tss = TrainingStress.Tss(samples.Count, normalized, ftpWatts),
            IntensityFactor = ftpWatts > 0 ? normalized / ftpWatts : 0,
            Kilojoules = samples.Sum(s => (double)s.PowerWatts) / 1000,
            PlannedTss = plannedMetrics?.Tss,
            DataPointsJson = JsonSerializer.Serialize(samples),
            ActivityType = plannedMetrics is null ? ActivityType.FreeRide : ActivityType.Workout,
            PlanId = planId,
            ScheduledWorkoutId = scheduledWorkoutId,
        };
    }
}
