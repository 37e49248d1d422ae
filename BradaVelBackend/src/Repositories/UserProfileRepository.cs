using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Core.Ble;
using BradaVel.Core.Data;

namespace BradaVel.Backend.Repositories;

/// <summary>
/// The user's stored profile. The <c>uid</c> in the path is always built from the signed-in
/// user, never from input.
///
/// Reads fall back to a cached copy when the store is offline, typed as <see cref="Loaded{T}"/>
/// so the UI can label cached data.
/// </summary>
public sealed class UserProfileRepository(
  FirestoreRestClient firestore,
  Func<string?> currentUserId,
  IDocumentCache? cache = null
) {
  private const string Collection = "profile";
  private const string DocumentId = "current";

  public async Task<FirestoreResult<Loaded<UserProfile>>> LoadAsync(
    CancellationToken cancellation = default
  ) {
    var uid = currentUserId();
    if (uid is null) {
      return new FirestoreResult<Loaded<UserProfile>>(null, FirestoreOutcome.Unauthenticated);
    }

    var document = await firestore.GetAsync($"users/{uid}", cancellation);
    if (document.Succeeded) {
      // The profile lives at the user document itself but is cached under a fixed id, so it is
      // read back as the first cached entry.
      cache?.Put(uid, Collection, document.Value! with { Id = DocumentId });
      return Live(UserProfile.FromDocument(document.Value!.Fields));
    }

    // No document yet -> a signed-in user with a default profile.
    if (document.Outcome == FirestoreOutcome.Missing) {
      // Missing maps to a live default profile rather than an error, so new users are not treated
      // as failures.
      return Live(new UserProfile());
    }

    if (document.Outcome == FirestoreOutcome.Offline && cache is not null) {
      // The profile collection holds at most the one fixed-id document, so the first entry is the
      // profile.
      var cached = cache.Read(uid, Collection).FirstOrDefault();
      if (cached is not null) {
        return new FirestoreResult<Loaded<UserProfile>>(
          new Loaded<UserProfile>(UserProfile.FromDocument(cached.Fields), Freshness.Cached),
          FirestoreOutcome.Ok
        );
      }
    }

    return new FirestoreResult<Loaded<UserProfile>>(null, document.Outcome, document.RawError);
  }

  /// <summary>Writes the user-editable fields.</summary>
  public async Task<FirestoreResult<bool>> SaveSettingsAsync(
    UserProfile profile,
    CancellationToken cancellation = default
  ) {
    var uid = currentUserId();
    if (uid is null) {
      return new FirestoreResult<bool>(false, FirestoreOutcome.Unauthenticated);
    }

    var saved = await firestore.SetAsync(
      $"users/{uid}",
      profile.ToSettingsDocument(),
      cancellation
    );
    if (saved.Succeeded) {
      // Mirror what was sent over the cached copy, as the server merges it into the document.
      var merged = new Dictionary<string, object?>(
        cache?.Read(uid, Collection).FirstOrDefault()?.Fields ?? new Dictionary<string, object?>(),
        StringComparer.Ordinal
      );
      foreach (var (key, value) in profile.ToSettingsDocument()) {
        merged[key] = value;
      }
      cache?.Put(uid, Collection, new FirestoreDocument(DocumentId, merged, null));
    }
    return saved;
  }

  /// <summary>Records the user's consent for AI-backed features. Timestamped, not boolean.</summary>
  public async Task<FirestoreResult<bool>> GrantAiConsentAsync(
    long grantedAtMillis,
    CancellationToken cancellation = default
  ) {
    var uid = currentUserId();
    if (uid is null) {
      return new FirestoreResult<bool>(false, FirestoreOutcome.Unauthenticated);
    }

    var fields = new Dictionary<string, object?>(StringComparer.Ordinal) {
      ["aiConsentGrantedAtMillis"] = grantedAtMillis,
    };
    // The consent write does not touch the cache, so an offline read may show the consent as not
    // yet granted.
    return await firestore.SetAsync($"users/{uid}", fields, cancellation);
  }

  /// <summary>Records whether the Coach intro has been dismissed.</summary>
  public Task<FirestoreResult<bool>> SetCoachIntroDismissedAsync(
    bool dismissed,
    CancellationToken cancellation = default
  ) => SetFlagAsync("coachIntroDismissed", dismissed, cancellation);

  /// <summary>Turns the rolling week on or off.</summary>
  public Task<FirestoreResult<bool>> SetRollingWeekEnabledAsync(
    bool enabled,
    CancellationToken cancellation = default
  ) => SetFlagAsync("rollingWeekEnabled", enabled, cancellation);

  /// <summary>
  /// Records this client's version and build under <c>clients.{platform}</c>, writing only that
  /// field path (see <see cref="ClientBuild"/>).
  ///
  /// Skips the write when <paramref name="synced"/> already carries this build's stamp.
  /// </summary>
  public async Task<bool> RecordClientBuildAsync(
    UserProfile synced,
    ClientBuild build,
    CancellationToken cancellation = default
  ) {
    var uid = currentUserId();
    if (uid is null) {
      return false;
    }

    var clientBuild = synced.ThisClientBuild;
    // Both version and build must match to skip; a new build of the same version is still
    // recorded.
    if (clientBuild is not null && clientBuild.Version == build.Version
      && clientBuild.Build == build.Build) {
      return false;
    }

    // The field path limits the write to this platform's entry, so other platforms' records under
    // clients are left in place.
    var thisPath = $"clients.{ClientPlatform.Windows.ToWire()}";
    var fields = new Dictionary<string, object?>(StringComparer.Ordinal) {
      ["clients"] = new Dictionary<string, object?>(StringComparer.Ordinal) {
        [ClientPlatform.Windows.ToWire()] = build.ToDocument(),
      },
    };

    var saved = await firestore.SetAsync(
      $"users/{uid}",
      fields,
      [thisPath],
      cancellation
    );
    return saved.Succeeded;
  }

  /// <summary>Pairs or unpairs one role. <c>null</c> unpairs.</summary>
  public async Task<FirestoreResult<bool>> SetPairedDeviceAsync(
    DeviceType role,
    string? name,
    CancellationToken cancellation = default
  ) {
    var uid = currentUserId();
    // A role with no paired-name field is reported as Unauthenticated, the same as no signed-in
    // user.
    var nameField = uid is null ? null : UserProfile.PairedNameField(role);
    if (uid is null || nameField is null) {
      return new FirestoreResult<bool>(false, FirestoreOutcome.Unauthenticated);
    }

    var fields = new Dictionary<string, object?>(StringComparer.Ordinal) {
      [nameField] = name,
    };
    // A null name is written as the field value, which is how a role is unpaired.
    return await firestore.SetAsync($"users/{uid}", fields, cancellation);
  }

  private async Task<FirestoreResult<bool>> SetFlagAsync(
    string field,
    bool value,
    CancellationToken cancellation
  ) {
    var uid = currentUserId();
    if (uid is null) {
      return new FirestoreResult<bool>(false, FirestoreOutcome.Unauthenticated);
    }

    var fields = new Dictionary<string, object?>(StringComparer.Ordinal) {
      [field] = value,
    };
    var saved = await firestore.SetAsync($"users/{uid}", fields, cancellation);
    // One boolean is mergeable into the cached document, so the cached read survives both a
    // restart and going offline.
    if (saved.Succeeded) {
      // With no cached document the flag is not cached at all, because a lone flag is not a whole
      // profile.
      var cached = cache?.Read(uid, Collection).FirstOrDefault();
      if (cached is not null) {
        // Copies the cached fields so the stored record is replaced, not modified in place.
        var merged = new Dictionary<string, object?>(cached.Fields, StringComparer.Ordinal) {
          [field] = value,
        };
        cache!.Put(uid, Collection, new FirestoreDocument(DocumentId, merged, null));
      }
    }
    return saved;
  }

  private static FirestoreResult<Loaded<UserProfile>> Live(UserProfile profile) =>
    new(new Loaded<UserProfile>(profile, Freshness.Live), FirestoreOutcome.Ok);
}
