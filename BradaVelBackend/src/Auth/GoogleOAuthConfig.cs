namespace BradaVel.Backend.Auth;

using System.Linq;
using System.Reflection;

/// <summary>The OAuth 2.0 client registration used for signing in with Google from the desktop
/// app. The client secret is optional; the token exchange works without it.</summary>
public sealed record GoogleOAuthConfig(string ClientId, string? ClientSecret = null)
{
    /// <summary>The client secret, read from assembly metadata set at build time, or else from
    /// the environment. Null when neither carries one.</summary>
    private static string? BuildTimeSecret()
    {
        // The first GoogleClientSecret metadata entry wins; a blank value counts as absent and
        // falls through to the environment.
        var fromAssembly = typeof(GoogleOAuthConfig).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>()
            .Where(a => a.Key == "GoogleClientSecret")
            .Select(a => a.Value)
            .FirstOrDefault();
        if (!string.IsNullOrWhiteSpace(fromAssembly))
        {
            return fromAssembly;
        }

        // Returns null when the variable is unset, leaving the configuration without a secret.
        return Environment.GetEnvironmentVariable("BRADAVEL_GOOGLE_CLIENT_SECRET");
    }

    /// <summary>The desktop app registration, with its secret when the build carried one.</summary>
    public static GoogleOAuthConfig Default { get; } = new(
        "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com",
        BuildTimeSecret());

    /// <summary>
    /// An empty client ID makes IsConfigured false, so this value marks a build that cannot offer
    /// Google sign-in.
    /// </summary>
    public static GoogleOAuthConfig Unconfigured { get; } = new(string.Empty);

    /// <summary>Whether the token exchange can send a secret for this registration.</summary>
    public bool HasSecret => !string.IsNullOrWhiteSpace(this.ClientSecret);

    /// <summary>Whether this build can attempt a Google sign-in at all.</summary>
    public bool IsConfigured => !string.IsNullOrWhiteSpace(this.ClientId);
}
