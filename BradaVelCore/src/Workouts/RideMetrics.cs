using System.Globalization;
using System.Text.Json;
using BradaVel.Core.Data;
using BradaVel.Core.Formatting;
using BradaVel.Core.Training;

namespace BradaVel.Core.Workouts;

/// <summary>The stats a ride shows, most telling first.</summary>
public static class RideMetrics
{
    /// <summary>
    /// Time, TSS and average power lead, as the short lists keep only the first few; a stat the ride
    /// did not record (no power, no heart rate, no distance indoors) is left out rather than shown as 0.
    /// </summary>
    public static IReadOnlyList<StatItem> StatItems(Ride ride, Units units)
    {
        var imperial = units == Units.Imperial;
        var distance = ride.DistanceMeters / (imperial ? 1609.344 : 1000);
        var stats = new List<StatItem> { new(Format.Duration(ride.DurationSeconds), "moving") };
        var tss = RideTraining.Tss(ride);
        if (tss > 0) stats.Add(new(Whole(tss), "TSS"));
        if (ride.AvgPowerWatts > 0) stats.Add(new(Whole(ride.AvgPowerWatts), "W avg"));
        if (distance > 0)
        {
            stats.Add(new(distance.ToString("F1", CultureInfo.InvariantCulture), imperial ? "mi" : "km"));
            if (ride.DurationSeconds > 0)
            {
                stats.Add(new((distance * 3600 / ride.DurationSeconds).ToString("F1", CultureInfo.InvariantCulture), imperial ? "mph" : "km/h"));
            }
        }
        if (ride.NormalizedPowerWatts > 0) stats.Add(new(Whole(ride.NormalizedPowerWatts), "W NP"));
        if (ride.IntensityFactor > 0) stats.Add(new(Format.IntensityFactor(ride.IntensityFactor), "IF"));
        if (ride.Kilojoules > 0) stats.Add(new(Whole(ride.Kilojoules), "kJ"));
        if (ride.AvgHeartRate > 0) stats.Add(new(Whole(ride.AvgHeartRate), "bpm avg"));
        if (ride.AvgCadence > 0) stats.Add(new(Whole(ride.AvgCadence), "rpm avg"));
        return stats;
    }

    private static string Whole(double value) => TrainingStress.Whole(value).ToString(CultureInfo.InvariantCulture);
}

/// <summary>One point of a ride's power chart.</summary>
public sealed record RidePowerSample(int ElapsedSeconds, int PowerWatts);

public static class RidePowerSeries
{
    /// <summary>
    /// The ride's power, thinned to at most <paramref name="maxPoints"/> points: each point averages
    /// a run of consecutive samples, so a short spike still moves the line.
    /// </summary>
    public static IReadOnlyList<RidePowerSample> ChartSamples(string dataPointsJson, int maxPoints)
    {
        var samples = RecordedDataPoints.Parse(dataPointsJson);
        var perPoint = Math.Max(1, (int)Math.Ceiling(samples.Count / (double)Math.Max(maxPoints, 1)));
        return [.. samples.Chunk(perPoint).Select(run => new RidePowerSample(
            run[0].ElapsedSeconds,
            TrainingStress.Whole(run.Average(s => s.PowerWatts))))];
    }
}

/// <summary>Reads <see cref="Ride.DataPointsJson"/>, the recorded samples of a ride.</summary>
internal static class RecordedDataPoints
{
    /// <summary>Empty for a ride whose samples cannot be read, so one bad document does not take a screen down.</summary>
    public static IReadOnlyList<RecordedDataPoint> Parse(string json)
    {
        try
        {
            return JsonSerializer.Deserialize<List<RecordedDataPoint>>(json, JsonSerializerOptions.Web) ?? [];
        }
        catch (JsonException)
        {
            return [];
        }
    }
}
