/*
 * Lists the shared bundledWorkouts collection and turns each document into a BundledWorkoutDoc. A
 * successful answer overwrites the shared cache snapshot before decoding. An Offline outcome falls
 * back to that snapshot. Any other failure, or an Offline outcome with no cache or an empty
 * snapshot, throws FirestoreUnavailableException. Malformed documents are dropped individually, so
 * the result can be shorter than the collection.
 */
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;

namespace BradaVel.Backend.Repositories;

/// <summary>
/// Fetches the shared, read-only <c>bundledWorkouts/</c> catalog, whose rules accept any
/// signed-in user, so this works online and (through the cache) offline.
/// </summary>
public sealed class BundledWorkoutRepository
{
    private const string Collection = "bundledWorkouts";

    /// <summary>Bundled, non-user content - one shared cache scope, not per account.</summary>
    private const string SharedScope = "@shared";

    private readonly FirestoreRestClient firestore;
    private readonly IDocumentCache? cache;

    public BundledWorkoutRepository(FirestoreRestClient firestore, IDocumentCache? cache = null)
    {
        this.firestore = firestore;
        this.cache = cache;
    }

    /// <summary>The whole catalog, with each entry's <c>sortOrder</c> (the client sorts).</summary>
    /// <exception cref="FirestoreUnavailableException">Firestore could not answer and nothing is cached.</exception>
    public async Task<IReadOnlyList<BundledWorkoutDoc>> FetchAsync(
        CancellationToken cancellation = default)
    {
        var result = await firestore.ListAsync(Collection, 300, cancellation);
        if (result.Succeeded)
        {
            // Online or cached answer reached us - either way refresh the offline snapshot.
            cache?.Replace(SharedScope, Collection, result.Value!);
            return Decode(result.Value!);
        }

        // Only the Offline outcome consults the cache; every other failed outcome throws even if a
        // snapshot exists.
        if (result.Outcome == FirestoreOutcome.Offline && cache is not null)
        {
            var cached = cache.Read(SharedScope, Collection);
            // An empty snapshot counts as nothing cached, so the method throws rather than
            // returning an empty catalog.
            if (cached.Count > 0)
                return Decode(cached);
        }

        throw new FirestoreUnavailableException(result.Outcome);
    }

    /// <summary>
    /// Documents that fail to decode come back as null and are filtered out by OfType, so one bad
    /// entry never fails the whole list.
    /// </summary>
    private static IReadOnlyList<BundledWorkoutDoc> Decode(IReadOnlyList<FirestoreDocument> documents) =>
        [.. documents.Select(Decode).OfType<BundledWorkoutDoc>()];

    /// <summary>
    /// Returns null when the document has no string name, or when its intervals are missing, not a
    /// list, or empty.
    /// </summary>
    private static BundledWorkoutDoc? Decode(FirestoreDocument document)
    {
        var fields = document.Fields;
        var name = FirestoreValue.String(FirestoreValue.Get(fields, "name"));
        if (name is null)
            return null;
        if (
            FirestoreValue.Get(fields, "intervals") is not List<object?> values
            || values.Count == 0
        )
        {
            return null;
        }
        var intervals = new List<BundledIntervalDoc>(values.Count);
        foreach (
            var value in values
        )
        {
            // A single bad interval rejects the whole workout, not just that interval. An interval
            // is bad if it is not a map, lacks integer seconds, or lacks numeric percentFtp.
            if (
                value
                    is not IReadOnlyDictionary<string, object?> interval
                || FirestoreValue.Int(FirestoreValue.Get(interval, "seconds"))
                    is not { } seconds
                || FirestoreValue.Double(FirestoreValue.Get(interval, "percentFtp"))
                    is not { } percent
            )
            {
                return null;
            }
            intervals.Add(
                new BundledIntervalDoc
                {
                    DurationSeconds = seconds,
                    PercentFtp = (float)percent,
                    Name = FirestoreValue.String(FirestoreValue.Get(interval, "name")) ?? "",
                }
            );
        }
        // Optional fields get defaults: empty description and interval names, null focus,
        // WorkoutTier.Catalog for tier, and int.MaxValue for an absent sortOrder.
        return new BundledWorkoutDoc
        {
            Id = document.Id,
            Name = name,
            Description = FirestoreValue.String(FirestoreValue.Get(fields, "description")) ?? "",
            Focus = (FirestoreValue.String(FirestoreValue.Get(fields, "focus")) is { } zone)
                ? FocusZones.FromWire(zone)
                : null,
            Tier = (FirestoreValue.String(FirestoreValue.Get(fields, "tier")) is { } tier)
                ? WorkoutTiers.FromWire(tier)
                : WorkoutTier.Catalog,
            SortOrder = FirestoreValue.Int(FirestoreValue.Get(fields, "sortOrder")) ?? int.MaxValue,
            Intervals = intervals,
        };
    }
}
