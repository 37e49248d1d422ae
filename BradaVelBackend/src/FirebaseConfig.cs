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
        new($"{AuthHost("identitytoolkit")}/v1/accounts:{method}?key={ApiKey}");

    public Uri SecureToken =>
        new($"{AuthHost("securetoken")}/v1/token?key={ApiKey}");

    /// <summary>
    /// This always addresses the database named (default) within ProjectId.
    /// </summary>
    public Uri FirestoreDocuments =>
        new($"{FirestoreHost}/v1/projects/{ProjectId}/databases/(default)/documents");

    /// <summary>
    /// Firebase's own emulator variables (<c>host:port</c>) point the app at a local stand-in; the
    /// emulators keep each service's host name as the first path segment for the auth services.
    /// </summary>
    private static string AuthHost(string service) =>
        Environment.GetEnvironmentVariable("FIREBASE_AUTH_EMULATOR_HOST") is { Length: > 0 } host
            ? $"http://{host}/{service}.googleapis.com"
            : $"https://{service}.googleapis.com";

    private static string FirestoreHost =>
        Environment.GetEnvironmentVariable("FIRESTORE_EMULATOR_HOST") is { Length: > 0 } host
            ? $"http://{host}"
            : "https://firestore.googleapis.com";
}
