using BradaVel.Core.Data;

namespace BradaVel.Core.Workouts;

/// <summary>A workout's Firestore fields, shared by saved workouts and the queued next workout.</summary>
public static class SavedWorkoutWire
{
    /// <summary>
    /// Targets travel as percent of FTP, so the workout rescales when the rider's FTP changes;
    /// <paramref name="savedAtMillis"/> is left out when null (the queued workout has none).
    /// </summary>
    public static Dictionary<string, object?> ToFields(WorkoutDefinition workout, long? savedAtMillis = null)
    {
        var fields = new Dictionary<string, object?>
        {
            ["name"] = workout.Name,
            ["description"] = workout.Description,
            ["intervals"] = workout.Intervals.Select(i => (object?)new Dictionary<string, object?>
            {
                ["seconds"] = i.DurationSeconds,
                ["percentFtp"] = (double)i.TargetPowerPercentFtp,
                ["name"] = i.Name,
            }).ToList(),
        };
        if (savedAtMillis is { } savedAt) fields["savedAtMillis"] = savedAt;
        if (workout.FtpTest is { } test) fields["ftpTest"] = test == FtpTestKind.Ramp ? "ramp" : "twentyMinute";
        return fields;
    }

    /// <summary>Null when the fields don't make a workout; targets are bound to <paramref name="ftpWatts"/>.</summary>
    public static WorkoutDefinition? FromFields(string id, IReadOnlyDictionary<string, object?> fields, int ftpWatts)
    {
        if (FirestoreValue.String(FirestoreValue.Get(fields, "name")) is not { } name
            || FirestoreValue.Get(fields, "intervals") is not List<object?> values || values.Count == 0)
        {
            return null;
        }

        var intervals = new List<WorkoutIntervalDef>(values.Count);
        foreach (var value in values)
        {
            // One malformed interval rejects the workout, so a partial workout is never ridden.
            if (value is not IReadOnlyDictionary<string, object?> interval
                || FirestoreValue.Int(FirestoreValue.Get(interval, "seconds")) is not { } seconds
                || FirestoreValue.Double(FirestoreValue.Get(interval, "percentFtp")) is not { } percent)
            {
                return null;
            }

            intervals.Add(new WorkoutIntervalDef
            {
                Name = FirestoreValue.String(FirestoreValue.Get(interval, "name")) ?? string.Empty,
                DurationSeconds = seconds,
                TargetPowerPercentFtp = (float)percent,
            });
        }

        return new WorkoutDefinition
        {
            Id = id,
            Name = name,
            Description = FirestoreValue.String(FirestoreValue.Get(fields, "description")),
            Intervals = [.. intervals],
            FtpTest = FirestoreValue.String(FirestoreValue.Get(fields, "ftpTest")) switch
            {
                "ramp" => FtpTestKind.Ramp,
                "twentyMinute" => FtpTestKind.TwentyMinute,
                _ => null,
            },
        }.WithFtp(ftpWatts);
    }
}
