using BradaVel.Core.Data;

namespace BradaVel.Core.Workouts;

public static class RideFactory
{
    public static Ride? MakeRide(
        string name,
        long startEpochMillis,
        int ftpWatts,
        IReadOnlyList<RecordedDataPoint> samples,
        string? planId = null,
        string? scheduledWorkoutId = null,
        WorkoutMetrics? plannedMetrics = null) => throw new NotImplementedException();
}
