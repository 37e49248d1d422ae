using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Core.Data;

namespace BradaVel.Backend.Repositories;

/// <summary>
/// Reads the <c>users/{uid}/entitlement/current</c> document - the single gate the
/// whole app reads instead of checking a StoreKit receipt at a purchase site
/// (ADR-0073). Read-only here: only the server-side StoreKit verifier writes it,
/// so beta and App Store tiers stay decoupled at the data layer.
/// </summary>
public sealed class EntitlementRepository
{
    private const string Collection = "entitlement";
    private const string DocumentId = "current";

    private readonly FirestoreRestClient firestore;
    private readonly Func<string?> currentUserId;
    private readonly IDocumentCache? cache;

    public EntitlementRepository(
        FirestoreRestClient firestore,
        Func<string?> currentUserId,
        IDocumentCache? cache = null
    )
    {
        this.firestore = firestore;
        this.currentUserId = currentUserId;
        this.cache = cache;
    }

    /// <summary>The current entitlement. No signed-in user, or no document yet, is
    /// the default free entitlement - never an error. <b>Offline, the last-known
    /// entitlement comes from the cache instead (ADR-0073 offline item 3), so a
    /// rider whose verification lapses is not silently downgraded; only genuinely
    /// uncached state falls back to Free.</b></summary>
    public async Task<Entitlement> LoadAsync(CancellationToken cancellation = default)
    {
        // With no signed-in user, this returns Free without any network call.
        var userId = currentUserId();
        if (userId is null)
            return Entitlement.Free;
        var result = await firestore.GetAsync(
            $"users/{userId}/{Collection}/{DocumentId}",
            cancellation
        );
        if (result.Succeeded)
        {
            // The cache entry is keyed by the user's id, so a cached entitlement never carries
            // across accounts.
            cache?.Put(userId, Collection, result.Value!);
            return Decode(result.Value!.Fields);
        }

        // Only Offline reads the cache. Any other failure returns Free, even if a cached
        // entitlement exists.
        if (result.Outcome == FirestoreOutcome.Offline && cache is not null)
        {
            // The user's entitlement collection is cached as a set, so the current document is
            // picked out by id.
            var cached = cache.Read(userId, Collection).FirstOrDefault(d => d.Id == DocumentId);
            if (cached is not null)
                return Decode(cached.Fields);
        }
        return Entitlement.Free;
    }

    private static Entitlement Decode(IReadOnlyDictionary<string, object?> fields) =>
        new()
        {
            IsPro = FirestoreValue.Get(fields, "isPro") as bool? ?? false,
            Source = FirestoreValue.String(FirestoreValue.Get(fields, "source")),
            ExpiresAtMillis = FirestoreValue.Int64(FirestoreValue.Get(fields, "expiresAtMillis")),
        };
}
