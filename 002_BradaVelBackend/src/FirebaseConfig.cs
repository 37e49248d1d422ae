namespace BradaVel.Backend;

/// <summary>
/// Firebase project configuration.
/// </summary>
public sealed record FirebaseConfig(string ApiKey, string ProjectId)
{
    /// <summary>Default configuration.</summary>
    public static FirebaseConfig Default { get; } =
        new("YOUR_FIREBASE_API_KEY", "your-firebase-project-id");

    /// <summary>
    /// The method name and ApiKey are interpolated without escaping, so method must already be
    /// valid in the URL path.
    /// </summary>
    public Uri IdentityToolkit(string method) =>
        new($"https://identitytoolkit.googleapis.com/v1/accounts:{method}?key={ApiKey}");

    public Uri SecureToken =>
        new($"https://securetoken.googleapis.com/v1/token?key={ApiKey}");

    /// <summary>
    /// This always addresses the database named (default) within ProjectId.
    /// </summary>
    public Uri FirestoreDocuments =>
        new($"https://firestore.googleapis.com/v1/projects/{ProjectId}/databases/(default)/documents");
}
