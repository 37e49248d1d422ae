using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Core.Data;

namespace BradaVel.Backend.Repositories;

/// <summary>Data that can say whether it's live or a remembered answer — so the screen can be honest about which.</summary>
public sealed record Loaded<T>(T Value, Freshness Freshness);

/// <summary>What saving a ride has to say: the id to promote it to, and whether it waits for a network.</summary>
public sealed record RideSaved(string Id, bool Queued);

/// <summary>
/// Rides (`users/{uid}/rides/…`).
///
/// <para><b>Live first</b> on reads — a live read refreshes the cache, and the cache answers only when the
/// network is unreachable.</para>
///
/// <para><b>Writes are attempted for real</b>; if one fails for want of a working connection it is queued, and
/// drained in order once there is one. Any other failure is reported as is and stays out of the queue.</para>
/// </summary>
public sealed class RideRepository
{
    private readonly FirestoreRestClient _firestore;
    private readonly Func<string?> _currentUserId;
    private readonly IDocumentCache? _cache;
    private readonly IPendingWriteStore? _pending;

    private const string Collection = "rides";
    /// <summary>
    /// Only one page is listed, so a rider with more than 300 rides sees at most 300 of them, cache
    /// included.
    /// </summary>
    private const int PageSize = 300;

    public RideRepository(FirestoreRestClient firestore, Func<string?> currentUserId,
                          IDocumentCache? cache = null, IPendingWriteStore? pending = null)
    { _firestore = firestore; _currentUserId = currentUserId; _cache = cache; _pending = pending; }

    // ------------------------------------------------------------------ Reads

    public async Task<FirestoreResult<Loaded<List<Ride>>>> LoadAllAsync(
        CancellationToken cancellation = default)
    {
        string? uid = _currentUserId();
        if (uid is null) return new(null, FirestoreOutcome.Unauthenticated);

        FirestoreResult<List<FirestoreDocument>> live = await _firestore.ListAsync(
            $"users/{uid}/{Collection}", PageSize, cancellation);

        if (live.Succeeded)
        {
            // Writes not yet synced are laid over the live documents before they are cached, so a ride saved
            // offline stays visible.
            IReadOnlyList<FirestoreDocument> reconciled = MergePending(uid, live.Value);
            // Replace, not merge: the cache mirrors the last live list, so rides deleted elsewhere
            // leave the cache too.
            _cache?.Replace(uid, Collection, reconciled);
            return new(new Loaded<List<Ride>>(Decode(reconciled), Freshness.Live), FirestoreOutcome.Ok);
        }

        // Offline falls back to the cache; any other failure is reported as is.
        if (live.Outcome == FirestoreOutcome.Offline && _cache is not null)
        {
            IReadOnlyList<FirestoreDocument> cached = _cache.Read(uid, Collection);
            // An empty cache is treated as no answer, so the offline outcome is reported rather
            // than an empty list that looks like a rider with no rides.
            if (cached.Count > 0)
                return new(new Loaded<List<Ride>>(Decode(cached), Freshness.Cached), FirestoreOutcome.Ok);
        }
        return new(null, live.Outcome, live.RawError);
    }

    // ------------------------------------------------------------------ Writes

    /// <summary>Upsert — a new ride is minted a Firestore-style id, or keeps the one it has.</summary>
    public async Task<FirestoreResult<RideSaved>> SaveAsync(
        Ride ride, CancellationToken cancellation = default)
    {
        string? uid = _currentUserId();
        if (uid is null) return new(null, FirestoreOutcome.Unauthenticated);

        // A minted id is fixed before the first attempt, so a queued write and its cache entry
        // share the id the server will later get.
        string id = string.IsNullOrEmpty(ride.Id) ? FirestoreId.New() : ride.Id;
        IReadOnlyDictionary<string, object> fields = ride.ToFirestoreData();
        FirestoreResult<bool> result = await _firestore.SetAsync(
            $"users/{uid}/{Collection}/{id}", fields, cancellation);

        if (result.Succeeded)
        {
            _cache?.Put(uid, Collection, new(id, fields));
            return new(new RideSaved(id, false), FirestoreOutcome.Ok);
        }
        // Only an offline failure is queued; with no pending store it is reported as offline like
        // any other failure.
        if (result.Outcome == FirestoreOutcome.Offline && _pending is not null)
        {
            _pending.Enqueue(uid, Collection, id, fields);
            // The queued ride is cached too, so a ride loaded by id while still offline is found.
            _cache?.Put(uid, Collection, new(id, fields));
            return new(new RideSaved(id, true), FirestoreOutcome.Ok);
        }
        return new(null, result.Outcome, result.RawError);
    }

    /// <summary>
    /// One ride by id.
    ///
    /// <para>Reads live first; when the ride is missing on the server or the network is unreachable, the cache is
    /// asked, since a ride saved a moment ago may only be there.</para>
    /// </summary>
    public async Task<FirestoreResult<Ride>> LoadAsync(string rideId, CancellationToken cancellation = default)
    {
        string? uid = _currentUserId();
        if (uid is null) return new(null, FirestoreOutcome.Unauthenticated);

        FirestoreResult<FirestoreDocument> live = await _firestore.GetAsync(
            $"users/{uid}/{Collection}/{rideId}", cancellation);
        if (live.Succeeded && Ride.FromDocument(rideId, live.Value.Fields) is { } ride)
            return new(ride, FirestoreOutcome.Ok);

        // Missing also consults the cache, because a ride still queued offline exists only
        // locally.
        if (live.Outcome is FirestoreOutcome.Missing or FirestoreOutcome.Offline && _cache is not null
            && _cache.Read(uid, Collection).FirstOrDefault(d => d.Id == rideId) is { } cached
            && Ride.FromDocument(rideId, cached.Fields) is { } whole)
            return new(whole, FirestoreOutcome.Ok);

        // A document that answered but is no ride is an error, not a success without a value.
        return new(null, live.Succeeded ? FirestoreOutcome.Error : live.Outcome, live.RawError);
    }

    /// <summary>Delete a ride.</summary>
    public async Task<FirestoreResult<bool>> DeleteAsync(
        string rideId, CancellationToken cancellation = default)
    {
        string? uid = _currentUserId();
        if (uid is null) return new(false, FirestoreOutcome.Unauthenticated);

        FirestoreResult<bool> result = await _firestore.DeleteAsync(
            $"users/{uid}/{Collection}/{rideId}", cancellation);
        if (result.Succeeded)
        {
            // Only a confirmed server delete touches the cache and queue; a failed delete leaves
            // both as they were.
            _cache?.Remove(uid, Collection, rideId);
            // Drop any write still queued for this ride, so a later flush does not bring it back.
            if (_pending?.Pending(uid, Collection) is { } queued)
                foreach (PendingWrite write in queued)
                    if (write.DocumentId == rideId) _pending.Remove(write.Sequence);
        }
        return result;
    }

    // ------------------------------------------------------------------ Sync

    /// <summary>
    /// Push whatever the device could not send before the network came back — for the user signed in right now.
    /// Returns how many writes were sent.
    /// </summary>
    public async Task<int> FlushPendingAsync(CancellationToken cancellation = default)
    {
        if (_pending is null) return 0;
        string? uid = _currentUserId();
        if (uid is null) return 0;

        int sent = 0;
        // All collections are drained together, in the store's order, so writes replay in the
        // order they were made.
        foreach (PendingWrite write in _pending.Pending(uid))
        {
            string path = $"users/{uid}/{write.Collection}/{write.DocumentId}";
            FirestoreResult<bool> result = write.IsDelete
                ? await _firestore.DeleteAsync(path, cancellation)
                : await _firestore.SetAsync(path, write.Fields, cancellation);

            // Deleting something already gone is the result the delete wanted, so it is dropped
            // from the queue as sent.
            if (write.IsDelete && result.Outcome == FirestoreOutcome.Missing)
                result = new(true, FirestoreOutcome.Ok);

            if (result.Succeeded) { _pending.Remove(write.Sequence); sent++; continue; }

            // Still offline: stop here and keep the queue in order rather than trying the rest and reordering
            // them. Anything else is the server refusing this write, and discarding it is what lets the rest of the
            // queue drain — holding it forever would stall every later unrelated write behind it.
            if (result.Outcome == FirestoreOutcome.Offline) break;
            // A refused write is discarded but not counted, so the return value is only writes
            // that reached the server.
            _pending.Remove(write.Sequence);
        }
        return sent;
    }

    /// <summary>
    /// Live documents with not-yet-synced writes laid over them, with anything that exists only locally added — so
    /// the rider still reaches a session they just saved after losing coverage. A pending delete is dropped from
    /// view outright, even before the server agrees.
    /// </summary>
    private IReadOnlyList<FirestoreDocument> MergePending(
        string uid, List<FirestoreDocument> live)
    {
        if (_pending is null) return live;
        IReadOnlyList<PendingWrite> queued = _pending.Pending(uid, Collection);
        if (queued.Count == 0) return live;

        // ToDictionary throws on a repeated id, so the live list must hold each document once.
        var byId = live.ToDictionary(d => d.Id);
        // Pending writes are applied in queue order, so the latest write for an id wins, and a
        // save after a delete brings the ride back.
        foreach (PendingWrite write in queued)
        {
            if (write.IsDelete) byId.Remove(write.DocumentId);
            else byId[write.DocumentId] = new(write.DocumentId, write.Fields);
        }
        return byId.Values.ToArray();
    }

    /// <summary>
    /// Documents that do not decode are dropped quietly; the rest are sorted newest start first.
    /// </summary>
    private static List<Ride> Decode(IReadOnlyList<FirestoreDocument> documents)
        => documents.Select(d => Ride.FromDocument(d.Id, d.Fields))
                    .OfType<Ride>()
                    .OrderByDescending(r => r.StartedAtMillis)
                    .ToList();
}
