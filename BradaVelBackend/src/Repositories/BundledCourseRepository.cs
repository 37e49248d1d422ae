using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;

namespace BradaVel.Backend.Repositories;

/// <summary>
/// Fetches the shared, read-only <c>bundledCourses/</c> catalog of multi-day courses - the
/// Firestore counterpart to the built-in <c>BundledCourseCatalog.Default</c>.
/// Both rules accept any signed-in user, so this works online the moment a course is
/// published; offline it falls back to the shared cache scope, like the other shared
/// collections.
/// </summary>
public sealed class BundledCourseRepository
{
    private const string Collection = "bundledCourses";

    /// <summary>Bundled, non-user content - one shared cache scope, not per account.</summary>
    private const string SharedScope = "@shared";

    private readonly FirestoreRestClient firestore;
    private readonly IDocumentCache? cache;

    public BundledCourseRepository(FirestoreRestClient firestore, IDocumentCache? cache = null)
    {
        this.firestore = firestore;
        this.cache = cache;
    }

    /// <summary>The whole catalog, every course's days merged under its course id.</summary>
    /// <exception cref="FirestoreUnavailableException">Firestore could not answer and nothing is cached.</exception>
    public async Task<IReadOnlyList<BundledCourseDoc>> FetchAsync(CancellationToken cancellation = default)
    {
        // The snapshot is written before decoding, so documents that fail to parse are cached too
        // and get dropped again when read offline.
        var result = await firestore.ListAsync(Collection, 300, cancellation);
        if (result.Succeeded)
        {
            // Online or cached answer reached us - either way refresh the offline snapshot.
            cache?.Replace(SharedScope, Collection, result.Value!);
            return Decode(result.Value!);
        }

        // Only an Offline outcome falls back to the cache. Any other failure throws, even when a
        // snapshot exists.
        if (result.Outcome == FirestoreOutcome.Offline && cache is not null)
        {
            var cached = cache.Read(SharedScope, Collection);
            // An empty snapshot counts as nothing cached, so this throws rather than returning an
            // empty catalog.
            if (cached.Count > 0)
                return Decode(cached);
        }

        throw new FirestoreUnavailableException(result.Outcome);
    }

    /// <summary>
    /// OfType drops entries that do not parse to a BundledCourseDoc, so one bad course never fails
    /// the whole catalog.
    /// </summary>
    private static IReadOnlyList<BundledCourseDoc> Decode(IReadOnlyList<FirestoreDocument> documents) =>
        [.. documents.Select(d => BundledCourseCatalog.ParseDocument(d.Id, d.Fields)).OfType<BundledCourseDoc>()];
}
