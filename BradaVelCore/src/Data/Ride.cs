/*
 * Maps a ride between the record and the field dictionaries of its Firestore document, with
 * RideSources turning the source into a screen label and a stored string. ToFirestoreData writes
 * every summary number together with the source and activity type as strings, and adds the plan
 * fields only when they are set. FromDocument reads the same fields back through FirestoreValue,
 * so a missing or wrongly typed field falls to a default instead of failing. The only field that
 * can reject a document is the start time.
 */
using BradaVel.Core.Workouts;

namespace BradaVel.Core.Data;

/// <summary>Where a ride came from.</summary>
public enum RideSource
{
    /// <summary>Recorded live by this app.</summary>
    Recorded,
    /// <summary>Brought in from an activity file.</summary>
    Imported,
}

public static class RideSources
{
    /// <summary>
    /// Any source other than Imported is labelled "Recorded".
    /// </summary>
    public static string Label(this RideSource source) => source switch
    {
        RideSource.Imported => "Imported",
        _ => "Recorded",
    };

    /// <summary>
    /// Pairs with FromWire, so a ride written and read back keeps its source.
    /// </summary>
    internal static string ToWire(this RideSource source) => source == RideSource.Imported ? "imported" : "recorded";

    /// <summary>
    /// Null, missing or unknown strings all read as Recorded, so a document with no source field
    /// comes back as a recorded ride.
    /// </summary>
    internal static RideSource FromWire(string? wire) => wire == "imported" ? RideSource.Imported : RideSource.Recorded;
}

/// <summary>
/// One ride as stored in <c>users/{uid}/rides/{id}</c>: its summary numbers plus the recorded
/// samples as JSON (<see cref="DataPointsJson"/>).
/// </summary>
public sealed record Ride
{
    /// <summary>Empty for a ride not yet saved; the repository mints the id.</summary>
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public long StartedAtMillis { get; init; }
    /// <summary>
    /// Computed from StartedAtMillis and never stored; for example, 0 gives 1970-01-01 00:00 UTC.
    /// </summary>
    public DateTimeOffset StartedAt => DateTimeOffset.FromUnixTimeMilliseconds(StartedAtMillis);
    public int DurationSeconds { get; init; }

    /// <summary>The FTP the rider was on for this ride.</summary>
    public int FtpWatts { get; init; }
    public int AvgPowerWatts { get; init; }
    public int NormalizedPowerWatts { get; init; }
    public int MaxPowerWatts { get; init; }
    public int AvgHeartRate { get; init; }
    public int MaxHeartRate { get; init; }
    public int AvgCadence { get; init; }
    public double Tss { get; init; }
    public double IntensityFactor { get; init; }
    public double Kilojoules { get; init; }
    public double DistanceMeters { get; init; }

    /// <summary>The planned TSS of the workout ridden; null for a free ride or an import.</summary>
    public double? PlannedTss { get; init; }

    /// <summary>The recorded samples, a JSON array of <see cref="RecordedDataPoint"/>.</summary>
    public string DataPointsJson { get; init; } = "[]";
    public RideSource Source { get; init; } = RideSource.Recorded;
    public ActivityType ActivityType { get; init; } = ActivityType.Workout;
    public string? PlanId { get; init; }
    public string? ScheduledWorkoutId { get; init; }

    /// <summary>
    /// Id is left out because it is the document's own id, which FromDocument receives separately.
    /// </summary>
    public IReadOnlyDictionary<string, object> ToFirestoreData()
    {
        var fields = new Dictionary<string, object>
        {
            ["name"] = Name,
            ["startedAtMillis"] = StartedAtMillis,
            ["durationSeconds"] = DurationSeconds,
            ["ftpWatts"] = FtpWatts,
            ["avgPowerWatts"] = AvgPowerWatts,
            ["normalizedPowerWatts"] = NormalizedPowerWatts,
            ["maxPowerWatts"] = MaxPowerWatts,
            ["avgHeartRate"] = AvgHeartRate,
            ["maxHeartRate"] = MaxHeartRate,
            ["avgCadence"] = AvgCadence,
            ["tss"] = Tss,
            ["intensityFactor"] = IntensityFactor,
            ["kilojoules"] = Kilojoules,
            ["distanceMeters"] = DistanceMeters,
            ["dataPointsJson"] = DataPointsJson,
            ["source"] = Source.ToWire(),
            ["activityType"] = ActivityType.ToWire(),
        };
        // Unset optional fields are left out rather than written as null; on read, FirestoreValue
        // then returns null for them, so the value round-trips.
        if (PlannedTss is { } planned) fields["plannedTss"] = planned;
        if (PlanId is { } planId) fields["planId"] = planId;
        if (ScheduledWorkoutId is { } scheduledId) fields["scheduledWorkoutId"] = scheduledId;
        return fields;
    }

    /// <summary>Null when the document has no start time, so it cannot be placed in the history.</summary>
    public static Ride? FromDocument(string id, IReadOnlyDictionary<string, object?> fields)
    {
        // Int64 also accepts a double with no fraction, such as 1.7e12, but rejects 1.5 or a
        // string. Either rejection drops the whole ride.
        if (FirestoreValue.Int64(FirestoreValue.Get(fields, "startedAtMillis")) is not { } startedAt) return null;
        // Missing, wrongly typed, fractional or out-of-int-range values become 0; for example, a
        // durationSeconds of 2.5 reads as 0.
        int Int(string key) => FirestoreValue.Int(FirestoreValue.Get(fields, key)) ?? 0;
        // An int, long or float is widened to double here, and anything else reads as 0.
        double Double(string key) => FirestoreValue.Double(FirestoreValue.Get(fields, key)) ?? 0;
        // Unlike the summary numbers, PlannedTss has no 0 fallback, so a ride with no plan stays
        // distinct from one planned at 0 TSS.
        return new Ride
        {
            Id = id,
            Name = FirestoreValue.String(FirestoreValue.Get(fields, "name")) ?? string.Empty,
            StartedAtMillis = startedAt,
            DurationSeconds = Int("durationSeconds"),
            FtpWatts = Int("ftpWatts"),
            AvgPowerWatts = Int("avgPowerWatts"),
            NormalizedPowerWatts = Int("normalizedPowerWatts"),
            MaxPowerWatts = Int("maxPowerWatts"),
            AvgHeartRate = Int("avgHeartRate"),
            MaxHeartRate = Int("maxHeartRate"),
            AvgCadence = Int("avgCadence"),
            Tss = Double("tss"),
            IntensityFactor = Double("intensityFactor"),
            Kilojoules = Double("kilojoules"),
            DistanceMeters = Double("distanceMeters"),
            PlannedTss = FirestoreValue.Double(FirestoreValue.Get(fields, "plannedTss")),
            DataPointsJson = FirestoreValue.String(FirestoreValue.Get(fields, "dataPointsJson")) ?? "[]",
            Source = RideSources.FromWire(FirestoreValue.String(FirestoreValue.Get(fields, "source"))),
            ActivityType = ActivityTypes.FromWire(FirestoreValue.String(FirestoreValue.Get(fields, "activityType"))),
            PlanId = FirestoreValue.String(FirestoreValue.Get(fields, "planId")),
            ScheduledWorkoutId = FirestoreValue.String(FirestoreValue.Get(fields, "scheduledWorkoutId")),
        };
    }
}
