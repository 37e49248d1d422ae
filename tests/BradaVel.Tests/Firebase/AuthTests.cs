using BradaVel.Backend;
using BradaVel.Backend.Auth;
using BradaVel.Backend.Firestore;
using BradaVel.Tests.Support;

namespace BradaVel.Tests.Firebase;

public sealed class AuthTests
{
    /// <summary>
    /// An injectable clock lets tests move time forward without waiting.
    /// </summary>
    private static IdentityToolkitClient Identity(Func<DateTimeOffset>? clock = null) =>
        new(StandInServer.Http, FirebaseConfig.Default, clock ?? (() => DateTimeOffset.UtcNow));

    private static FirebaseAuthSession Session(ITokenStore? store = null) =>
        new(Identity(), store ?? new InMemoryTokenStore(), () => DateTimeOffset.UtcNow);

    /// <summary>
    /// A fresh address per call keeps sign-ups from hitting EmailAlreadyRegistered on the shared
    /// server.
    /// </summary>
    private static string NewEmail() => $"auth{Guid.NewGuid():N}@example.test";

    /// <summary>Google's browser: a GET of the authorize URL, as <paramref name="browse"/> changes
    /// it, following the redirect to the loopback listener.</summary>
    private static GoogleSignIn Google(Func<string, string> browse) =>
        new(StandInServer.Http, FirebaseConfig.Default, new GoogleOAuthConfig("desktop-client"),
            uri => _ = StandInServer.Http.GetAsync(browse(uri.ToString())), Identity());

    [Fact]
    public async Task EmailAndAnonymousSignInGiveSessionsFirestoreAccepts()
    {
        await StandInServer.AppAsync();
        var email = NewEmail();
        var signedUp = await Identity().SignUpAsync(email, "secret1");
        var session = Session();
        await session.SignInAsync(email, "secret1");
        Assert.Equal(signedUp.Tokens!.UserId, session.UserId);

        var anonymous = Session();
        Assert.True((await anonymous.SignInAnonymouslyAsync()).Succeeded);
        var firestore = new FirestoreRestClient(StandInServer.Http, FirebaseConfig.Default, anonymous);
        // An anonymous session may write its own user document.
        Assert.True((await firestore.SetAsync($"users/{anonymous.UserId}", new Dictionary<string, object?> { ["a"] = 1 })).Succeeded);
    }

    [Fact]
    public async Task TokenNearExpiryIsRefreshedAndTheNewOneIsAccepted()
    {
        await StandInServer.AppAsync();
        var now = DateTimeOffset.UtcNow;
        var session = new FirebaseAuthSession(Identity(() => now), new InMemoryTokenStore(), () => now);
        await session.SignUpAsync(NewEmail(), "secret1");
        var first = await session.GetIdTokenAsync();
        // Before expiry, the cached token is returned without a refresh.
        Assert.Equal(first, await session.GetIdTokenAsync());

        // Firebase ID tokens last an hour, so at 59.5 minutes the token is near expiry and gets
        // refreshed.
        now = now.AddMinutes(59.5);
        var second = await session.GetIdTokenAsync();
        Assert.NotEqual(first, second);
        var firestore = new FirestoreRestClient(StandInServer.Http, FirebaseConfig.Default, session);
        Assert.Equal(FirestoreOutcome.Missing, (await firestore.GetAsync($"users/{session.UserId}")).Outcome);
    }

    [Fact]
    public async Task ASignOutWhileTheRefreshIsOnTheNetworkStaysSignedOut()
    {
        await StandInServer.AppAsync();
        var now = DateTimeOffset.UtcNow;
        var store = new InMemoryTokenStore();
        var network = new Network();
        var session = new FirebaseAuthSession(new IdentityToolkitClient(new HttpClient(network), FirebaseConfig.Default, () => now), store, () => now);
        await session.SignUpAsync(NewEmail(), "secret1");
        // Signing out just as the refresh request goes out makes the refresh reply arrive after
        // the sign-out.
        network.Sending = request => { if (request.RequestUri!.AbsolutePath.EndsWith("/token")) session.SignOut(); };

        now = now.AddMinutes(59.5);
        // The late refresh is discarded, and no token is stored again.
        Assert.Null(await session.GetIdTokenAsync());
        Assert.Equal((false, null), (session.IsSignedIn, store.Read()));
    }

    [Fact]
    public async Task StoredRefreshTokenRestoresTheSessionUntilSignOut()
    {
        await StandInServer.AppAsync();
        var store = new InMemoryTokenStore();
        var first = Session(store);
        await first.SignUpAsync(NewEmail(), "secret1");

        var restarted = Session(store);
        // A new session over the same store is restored from the refresh token alone.
        Assert.True(await restarted.RestoreAsync());
        Assert.Equal(first.UserId, restarted.UserId);

        restarted.SignOut();
        Assert.Null(store.Read());
        Assert.False(await Session(store).RestoreAsync());
        var firestore = new FirestoreRestClient(StandInServer.Http, FirebaseConfig.Default, restarted);
        // The signed-out session's requests are refused as Unauthenticated.
        Assert.Equal(FirestoreOutcome.Unauthenticated, (await firestore.GetAsync($"users/{first.UserId}")).Outcome);

        // A refresh token the server does not know is dropped rather than retried every launch.
        var revoked = new InMemoryTokenStore("revoked");
        Assert.False(await Session(revoked).RestoreAsync());
        Assert.Null(revoked.Read());
    }

    [Fact]
    public async Task IdentityToolkitErrorsMapToAuthFailures()
    {
        await StandInServer.AppAsync();
        var identity = Identity();
        var email = NewEmail();
        await identity.SignUpAsync(email, "secret1");
        Assert.Equal(AuthFailure.InvalidCredentials, (await identity.SignInAsync(email, "wrong1")).Failure);
        Assert.Equal(AuthFailure.EmailAlreadyRegistered, (await identity.SignUpAsync(email, "secret1")).Failure);
        // A three-character password is refused as weak.
        Assert.Equal(AuthFailure.WeakPassword, (await identity.SignUpAsync(NewEmail(), "123")).Failure);
    }

    [Fact]
    public async Task GoogleSignInRunsPkceThroughTheBrowserToOneFirebaseUserPerAccount()
    {
        await StandInServer.AppAsync();
        // Using the same login hint for both sign-ins picks the same account, which must map to a
        // single Firebase user.
        var hint = "&login_hint=" + Uri.EscapeDataString(NewEmail());
        var first = await Google(url => url + hint).SignInAsync(TimeSpan.FromSeconds(20));
        Assert.True(first.Succeeded, first.RawError);
        var again = await Google(url => url + hint).SignInAsync(TimeSpan.FromSeconds(20));
        Assert.Equal(first.Tokens!.UserId, again.Tokens?.UserId);
    }

    [Theory]
    [InlineData(true, AuthFailure.InvalidCredentials, "access_denied")]
    [InlineData(false, AuthFailure.Unknown, "state mismatch")]
    public async Task RefusedConsentAndForgedStateFailGoogleSignIn(bool deny, AuthFailure failure, string raw)
    {
        await StandInServer.AppAsync();
        // The state is the authorize URL's last parameter.
        var result = await Google(url => deny ? url + "&deny=1" : url[..url.LastIndexOf("&state=")] + "&state=forged")
            .SignInAsync(TimeSpan.FromSeconds(20));
        // Denied consent maps to InvalidCredentials, while a forged state maps to Unknown; each
        // keeps its raw error.
        Assert.Equal((failure, raw), (result.Failure, result.RawError));
    }
}
