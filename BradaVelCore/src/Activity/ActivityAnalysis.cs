using BradaVel.Core.Data;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;

namespace BradaVel.Core.Activity;

/// <summary>The numbers of one ride that a review talks about beyond its stored summary.</summary>
public sealed record ActivityAnalysis(double Tss, double IntensityFactor, IReadOnlyDictionary<PowerZone, int> ZoneSeconds)
{
    /// <summary>
    /// TSS and intensity factor as stored, else worked out from normalized power and the ride's FTP;
    /// the seconds spent in each power zone from the recorded samples (none without an FTP).
    /// </summary>
    public static ActivityAnalysis Of(Ride ride)
    {
        var samples = ride.FtpWatts > 0 ? RecordedDataPoints.Parse(ride.DataPointsJson) : [];
        var zones = samples.GroupBy(s => PowerZones.Of(100.0 * s.PowerWatts / ride.FtpWatts)).ToDictionary(g => g.Key, g => g.Count());
        var intensity = ride.IntensityFactor > 0 || ride.FtpWatts <= 0 ? ride.IntensityFactor : (double)ride.NormalizedPowerWatts / ride.FtpWatts;
        return new ActivityAnalysis(RideTraining.Tss(ride), intensity, zones);
    }
}

/// <summary>The coach's review of a ride, or why there is none.</summary>
public sealed record ActivityReviewResult(string? Review, string? Error);
