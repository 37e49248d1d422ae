namespace BradaVel.Backend.Firestore;

/// <summary>
/// One document: its id, decoded fields, and the server's update time when it was read singly
/// (listed and cached documents have none).
/// </summary>
public sealed record FirestoreDocument(string Id, IReadOnlyDictionary<string, object?> Fields, string? UpdateTime = null);
