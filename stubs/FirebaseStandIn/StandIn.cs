// Stands in for the Firebase services the app talks to (Identity Toolkit, secure token, Google
// OAuth, Firestore REST and its listen stream) and for the app's AI proxy and version feed, all on
// one loopback address; the entry point both the command line and in-process tests use.
namespace FirebaseStandIn;

/// <summary>Starts the stand-in inside the calling process, so tests need no separate program.</summary>
public static class StandIn
{
    /// <summary>
    /// Listens on <paramref name="url"/>, e.g. <c>http://127.0.0.1:0</c> for a free port; the
    /// bound address is then in <c>app.Urls</c>. The documents are in
    /// <c>app.Services.GetRequiredService&lt;DocumentStore&gt;()</c>. Stop with <c>DisposeAsync</c>.
    /// </summary>
    public static async Task<WebApplication> StartAsync(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton<Accounts>();
        builder.Services.AddSingleton<GoogleIdentities>();
        builder.Services.AddSingleton<DocumentStore>();
        builder.WebHost.UseUrls(url);

        var app = builder.Build();
        app.MapIdentityToolkit();
        app.MapGoogleOAuth();
        app.MapFirestore();
        app.MapListen();
        app.MapAi();
        app.SeedCatalogs();
        app.MapVersionFeed();
        await app.StartAsync();
        return app;
    }
}
