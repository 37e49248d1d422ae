/*
 * Loads, saves and deletes the signed-in user's course documents through the Firestore REST
 * client, and keeps an optional document cache in step with them. Each method reads the current
 * user id first. When it is null, the method returns an Unauthenticated result without calling the
 * store. A successful list, set or delete then replaces, puts or removes the matching cache
 * entries, so a later offline load can serve them marked Cached.
 */
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Core.Courses;

namespace BradaVel.Backend.Repositories;

/// <summary>
/// The user's own training courses (<c>users/{uid}/courses/{id}</c>).
///
/// Reads fall back to the cache when the store is offline.
/// </summary>
public sealed class UserCourseRepository(
  FirestoreRestClient firestore,
  Func<string?> currentUserId,
  IDocumentCache? cache = null
) {
  private const string Collection = "courses";

  public async Task<FirestoreResult<Loaded<List<Course>>>> LoadAllAsync(
    CancellationToken cancellation = default
  ) {
    var uid = currentUserId();
    if (uid is null) {
      return new FirestoreResult<Loaded<List<Course>>>(null, FirestoreOutcome.Unauthenticated);
    }

    var listed = await firestore.ListAsync($"users/{uid}/{Collection}", 300, cancellation);
    if (listed.Succeeded) {
      // The raw documents go to the cache before decoding, so documents that fail to decode are
      // still cached.
      cache?.Replace(uid, Collection, listed.Value!);
      return new FirestoreResult<Loaded<List<Course>>>(
        new Loaded<List<Course>>(Decode(listed.Value!), Freshness.Live),
        FirestoreOutcome.Ok
      );
    }

    // Only an Offline outcome falls back to the cache; every other failure returns its outcome
    // unchanged.
    if (listed.Outcome == FirestoreOutcome.Offline && cache is not null) {
      var cached = cache.Read(uid, Collection);
      // An empty cache counts as no data, so an offline user with nothing cached gets the Offline
      // failure rather than an empty Cached list.
      if (cached.Count > 0) {
        return new FirestoreResult<Loaded<List<Course>>>(
          new Loaded<List<Course>>(Decode(cached), Freshness.Cached),
          FirestoreOutcome.Ok
        );
      }
    }

    return new FirestoreResult<Loaded<List<Course>>>(null, listed.Outcome, listed.RawError);
  }

  /// <summary>Creates or replaces an owned course.</summary>
  public async Task<FirestoreResult<bool>> SaveAsync(
    Course course,
    long createdAtMillis,
    CancellationToken cancellation = default
  ) {
    var uid = currentUserId();
    if (uid is null) {
      return new FirestoreResult<bool>(false, FirestoreOutcome.Unauthenticated);
    }

    var fields = CourseWire.ToFields(course, createdAtMillis);
    var saved = await firestore.SetAsync($"users/{uid}/{Collection}/{course.Id}",
      fields, cancellation);
    if (saved.Succeeded) {
      // The cache is written only after the store confirms, and it stores the same field map that
      // was sent.
      cache?.Put(uid, Collection, new FirestoreDocument(course.Id, fields, null));
    }
    return saved;
  }

  /// <summary>Removes an owned course.</summary>
  public async Task<FirestoreResult<bool>> DeleteAsync(
    string courseId,
    CancellationToken cancellation = default
  ) {
    var uid = currentUserId();
    if (uid is null) {
      return new FirestoreResult<bool>(false, FirestoreOutcome.Unauthenticated);
    }

    var deleted = await firestore.DeleteAsync($"users/{uid}/{Collection}/{courseId}",
      cancellation);
    if (deleted.Succeeded) {
      // A failed delete leaves the cached course in place.
      cache?.Remove(uid, Collection, courseId);
    }
    return deleted;
  }

  /// <summary>Decodes each document, skipping those that don't decode to a course.</summary>
  private static List<Course> Decode(IReadOnlyList<FirestoreDocument> documents) =>
    [.. documents.Select(d => CourseWire.FromFields(d.Id, d.Fields)).OfType<Course>()];
}
