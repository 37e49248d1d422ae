/*
 * Uploads one trainer diagnostics session to Firestore as a document under the current user, keyed
 * by its session id, and reports the result as a plain bool.
 */
using BradaVel.Backend.Firestore;
using BradaVel.Core.Diagnostics;

namespace BradaVel.Backend.Repositories;

/// <summary>Uploads a trainer-connection diagnostics session under the user's document.
/// Returns false on failure.</summary>
public sealed class TrainerDiagnosticsRepository
{
    private const string Collection = "trainerDiagnostics";
    private readonly FirestoreRestClient firestore;
    private readonly Func<string?> currentUserId;

    public TrainerDiagnosticsRepository(FirestoreRestClient firestore, Func<string?> currentUserId)
    {
        this.firestore = firestore;
        this.currentUserId = currentUserId;
    }

    public async Task<bool> SaveAsync(TrainerDiagnosticsSession session, CancellationToken cancellation = default)
    {
        var uid = currentUserId();
        // With no signed-in user nothing is sent, and the false result looks the same as a failed
        // write.
        if (uid is null) return false;
        var outcome = await firestore.SetAsync($"users/{uid}/{Collection}/{session.SessionId}", session.ToFirestoreData(), cancellation);
        return outcome.Succeeded;
    }
}
