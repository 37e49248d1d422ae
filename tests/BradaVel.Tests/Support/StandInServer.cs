using BradaVel.Backend;
using BradaVel.Backend.Auth;
using BradaVel.Backend.Firestore;
using Microsoft.AspNetCore.Builder;

namespace BradaVel.Tests.Support;

/// <summary>
/// One Firebase stand-in for the whole test run, on a free loopback port, with the emulator
/// variables pointing the app's own clients at it (set once, before any client reads them).
/// </summary>
public static class StandInServer
{
    private static readonly Lazy<Task<WebApplication>> Server = new(StartAsync);

    public static readonly HttpClient Http = new();

    /// <summary>The stand-in's <c>host:port</c>.</summary>
    public static async Task<string> HostAsync() => new Uri((await Server.Value).Urls.First()).Authority;

    public static Task<WebApplication> AppAsync() => Server.Value;

    private static async Task<WebApplication> StartAsync()
    {
        var app = await FirebaseStandIn.StandIn.StartAsync("http://127.0.0.1:0");
        var host = new Uri(app.Urls.First()).Authority;
        Environment.SetEnvironmentVariable("FIREBASE_AUTH_EMULATOR_HOST", host);
        Environment.SetEnvironmentVariable("FIRESTORE_EMULATOR_HOST", host);
        Environment.SetEnvironmentVariable("BRADAVEL_AI_URL", $"http://{host}/v1/messages");
        Environment.SetEnvironmentVariable("BRADAVEL_GOOGLE_OAUTH_HOST", host);
        Environment.SetEnvironmentVariable("BRADAVEL_UPDATE_FEED_URL", $"http://{host}{FirebaseStandIn.VersionFeed.Path}");
        return app;
    }

    /// <summary>A session for a fresh account, signed in, and the Firestore client over it.</summary>
    public static async Task<Rider> NewRiderAsync()
    {
        await Server.Value;
        var identity = new IdentityToolkitClient(Http, FirebaseConfig.Default, () => DateTimeOffset.UtcNow);
        var session = new FirebaseAuthSession(identity, new InMemoryTokenStore(), () => DateTimeOffset.UtcNow);
        var signedIn = await session.SignUpAsync($"rider{Guid.NewGuid():N}@example.test", "correct horse");
        Assert.True(session.IsSignedIn, signedIn.ToString());
        return new Rider(session, new FirestoreRestClient(Http, FirebaseConfig.Default, session));
    }
}

/// <summary>A signed-in rider: the session and the Firestore client the repositories take.</summary>
public sealed record Rider(FirebaseAuthSession Session, FirestoreRestClient Firestore)
{
    public string? Uid() => Session.UserId;
}
