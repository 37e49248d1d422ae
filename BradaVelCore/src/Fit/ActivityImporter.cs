using System.Globalization;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;

namespace BradaVel.Core.Fit;

/// <summary>
/// Brings a .fit activity file from any device into the rider's history as a ride, without
/// doubling a ride that is already there.
/// </summary>
public static class ActivityImporter
{
    /// <summary>
    /// Two recordings of one ride (this app and a head unit, say) start within a minute of each
    /// other; two different rides never do.
    /// </summary>
    private const long SameRideMillis = 60_000;

    public static async Task<ActivityImportOutcome> ImportFileAsync(byte[] data, string fileName, UserProfile? profile,
        IReadOnlyList<Ride> existing, IRideWriting writer)
    {
        // Without a profile the metrics use the FTP a rider who has not onboarded rides with.
        Ride ride = Read(data, fileName, (profile ?? new UserProfile()).FtpWatts)
            ?? throw new ActivityImportException(ActivityImportError.Unreadable, fileName);
        Ride? match = existing
            .Where(other => Math.Abs(other.StartedAtMillis - ride.StartedAtMillis) < SameRideMillis)
            .MinBy(other => Math.Abs(other.StartedAtMillis - ride.StartedAtMillis));
        if (match is null)
            return new ActivityImportOutcome.Imported(ride with { Id = await writer.SaveRideAsync(ride) });
        if (!IsRicher(ride, match))
            return new ActivityImportOutcome.AlreadyThere(match);
        // Only the recording is replaced: the ride keeps the name, type and plan link it had.
        Ride upgraded = ride with
        {
            Id = match.Id,
            Name = match.Name,
            ActivityType = match.ActivityType,
            PlannedTss = match.PlannedTss,
            PlanId = match.PlanId,
            ScheduledWorkoutId = match.ScheduledWorkoutId,
        };
        await writer.SaveRideAsync(upgraded);
        return new ActivityImportOutcome.Upgraded(upgraded);
    }

    /// <summary>More samples, or heart rate where the ride had none.</summary>
    private static bool IsRicher(Ride imported, Ride existing) =>
        RecordedDataPoints.Parse(imported.DataPointsJson).Count > RecordedDataPoints.Parse(existing.DataPointsJson).Count
        || (imported.AvgHeartRate > 0 && existing.AvgHeartRate == 0);

    /// <summary>Null for anything but an intact FIT activity file with at least one record.</summary>
    private static Ride? Read(byte[] data, string fileName, int ftpWatts)
    {
        List<FitMessage> messages;
        try
        {
            messages = FitReader.Read(data);
        }
        catch (FormatException)
        {
            return null;
        }
        // Courses, workouts and settings are FIT files too, but hold no ride.
        if (messages.FirstOrDefault(message => message.Global == FitProtocol.FileId)?[0] != FitProtocol.ActivityFile)
            return null;
        FitMessage[] records = [.. messages.Where(message => message.Global == FitProtocol.Record && message[FitProtocol.Timestamp] is not null)];
        if (records.Length == 0)
            return null;
        FitMessage? session = messages.FirstOrDefault(message => message.Global == FitProtocol.Session);
        FitMessage? activity = messages.FirstOrDefault(message => message.Global == FitProtocol.Activity);
        // session.start_time, else the first record.
        long start = session?[2] ?? records[0][FitProtocol.Timestamp]!.Value;
        // record: power 7, heart rate 3, cadence 4; a file holds no targets.
        RecordedDataPoint[] samples = [.. records.Select(record =>
        {
            long time = record[FitProtocol.Timestamp]!.Value;
            return new RecordedDataPoint(FitProtocol.UnixMillis(time), (int)(time - start),
                (int)(record[7] ?? 0), (int)(record[3] ?? 0), (int)(record[4] ?? 0), 0);
        })];

        string name = Path.GetFileNameWithoutExtension(fileName);
        if (string.IsNullOrWhiteSpace(name))
        {
            // activity.local_timestamp less its timestamp is the rider's offset from UTC.
            long offset = activity?[5] - activity?[FitProtocol.Timestamp] ?? 0;
            name = "Ride " + DateTimeOffset.FromUnixTimeMilliseconds(FitProtocol.UnixMillis(start + offset))
                .ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }
        Ride? ride = RideFactory.MakeRide(name, FitProtocol.UnixMillis(start), ftpWatts, samples);
        // session: total timer time in ms (pauses left out), total distance in cm.
        return ride is null ? null : ride with
        {
            Source = RideSource.Imported,
            DurationSeconds = session?[8] is { } timerMillis ? (int)Math.Round(timerMillis / 1000.0) : ride.DurationSeconds,
            DistanceMeters = (session?[9] ?? 0) / 100.0,
        };
    }
}
