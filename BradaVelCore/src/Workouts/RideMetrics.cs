using BradaVel.Core.Data;

namespace BradaVel.Core.Workouts;

/// <summary>The stats a ride shows, most telling first.</summary>
public static class RideMetrics
{
    public static IReadOnlyList<StatItem> StatItems(Ride ride, Units units) => throw new NotImplementedException();
}

/// <summary>One point of a ride's power chart.</summary>
public sealed record RidePowerSample(int ElapsedSeconds, int PowerWatts);

public static class RidePowerSeries
{
    /// <summary>The ride's power, thinned to at most <paramref name="maxPoints"/> points.</summary>
    public static IReadOnlyList<RidePowerSample> ChartSamples(string dataPointsJson, int maxPoints) => throw new NotImplementedException();
}
