namespace BradaVel.Backend.Cache;

/// <summary>
/// Durable local mirror of Firestore documents. Every operation is scoped by
/// <c>user_id</c> so one signed-in account can never see another's rows.
/// </summary>
public interface IDocumentCache
{
    /// <summary>
    /// Replaces every cached document of the collection for this user with the given list.
    /// </summary>
    void Replace(string userId, string collection, IReadOnlyList<Firestore.FirestoreDocument> documents);

    IReadOnlyList<Firestore.FirestoreDocument> Read(string userId, string collection);

    void Put(string userId, string collection, Firestore.FirestoreDocument document);

    void Remove(string userId, string collection, string documentId);

    void Clear(string userId);
}

/// <summary>Writes that could not reach Firestore.</summary>
public interface IPendingWriteStore
{
    /// <returns>The sequence number assigned to the write.</returns>
    long Enqueue(string userId, string collection, string documentId, IReadOnlyDictionary<string, object?> fields);

    /// <summary>Queue a delete of the document.</summary>
    long EnqueueDelete(string userId, string collection, string documentId);

    /// <summary>
    /// A null collection returns the user's pending writes across all collections.
    /// </summary>
    IReadOnlyList<PendingWrite> Pending(string userId, string? collection = null);

    void Remove(long sequence);

    void Clear(string userId);
}
