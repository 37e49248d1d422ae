/*
 * Lists the result categories a Firestore operation reports to callers.
 */
namespace BradaVel.Backend.Firestore;

public enum FirestoreOutcome
{
    Ok,
    Missing,
    Unauthenticated,
    PermissionDenied,
    Offline,
    Conflict,
    Error,
}
