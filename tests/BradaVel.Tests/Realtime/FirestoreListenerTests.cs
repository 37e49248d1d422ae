/*
 * Drives FirestoreListener against riders on StandInServer and collects what it reports in
 * unbounded channels: one gets the Changed events, and in the second test another gets the log
 * lines. The first test checks that only writes under the watched user's rides collection raise
 * Changed. The second checks that a stream that cannot open is retried with a doubling delay, that
 * a delivered snapshot resets that delay, and that StopAsync ends the retry loop. Every wait goes
 * through NextAsync, so an event that never comes fails the test after ten seconds instead of
 * hanging it.
 */
using System.Threading.Channels;
using BradaVel.Backend;
using BradaVel.Backend.Auth;
using BradaVel.Backend.Realtime;
using BradaVel.Tests.Support;

namespace BradaVel.Tests.Realtime;

public sealed class FirestoreListenerTests
{
    /// <summary>
    /// A minimal ride document, written wherever a test only needs some change to happen.
    /// </summary>
    private static readonly Dictionary<string, object?> Ride = new() { ["startedAtMillis"] = 1 };

    /// <summary>
    /// WaitAsync throws TimeoutException if nothing arrives within 10 s, which turns a lost event
    /// into a test failure.
    /// </summary>
    private static async Task<string> NextAsync(Channel<string> channel) =>
        await channel.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));

    [Fact]
    public async Task RideChangesOfTheWatchedUserRaiseChangedAndOthersDoNot()
    {
        var rider = await StandInServer.NewRiderAsync();
        var other = await StandInServer.NewRiderAsync();
        var rides = $"users/{rider.Uid()}/rides";
        await rider.Firestore.SetAsync($"{rides}/a", Ride);
        var changes = Channel.CreateUnbounded<string>();
        await using var listener = new FirestoreListener(rider.Session, FirebaseConfig.Default);
        listener.Changed += (_, collection) => changes.Writer.TryWrite(collection);
        await listener.StartAsync(rider.Uid()!);
        // The initial snapshot reports the ride already there, so the stream is open.
        Assert.Equal("rides", await NextAsync(changes));

        // These two writes, one to another user's rides and one outside rides, come before the
        // three ride changes. If either raised Changed, a fourth event would still be queued and
        // the TryRead check after StopAsync would fail.
        await other.Firestore.SetAsync($"users/{other.Uid()}/rides/a", Ride);
        await rider.Firestore.SetAsync($"users/{rider.Uid()}/savedWorkouts/a", Ride);
        await rider.Firestore.SetAsync($"{rides}/b", Ride);
        await rider.Firestore.SetAsync($"{rides}/a", new Dictionary<string, object?> { ["startedAtMillis"] = 2 });
        await rider.Firestore.DeleteAsync($"{rides}/a");
        // One event each for adding b, updating a and deleting a.
        for (var i = 0; i < 3; i++)
        {
            Assert.Equal("rides", await NextAsync(changes));
        }

        await listener.StopAsync();
        Assert.False(changes.Reader.TryRead(out _));
    }

    [Fact]
    public async Task ListenerBacksOffUntilItConnectsAndCurrentResetsTheBackoff()
    {
        await StandInServer.AppAsync();
        var session = new FirebaseAuthSession(
            new IdentityToolkitClient(StandInServer.Http, FirebaseConfig.Default, () => DateTimeOffset.UtcNow),
            new InMemoryTokenStore(), () => DateTimeOffset.UtcNow);
        var email = $"listen{Guid.NewGuid():N}@example.test";
        await session.SignUpAsync(email, "secret1");
        // Captured while signed in, and used by every later StartAsync even after the session
        // signs out.
        var uid = session.UserId!;
        var firestore = new Backend.Firestore.FirestoreRestClient(StandInServer.Http, FirebaseConfig.Default, session);
        session.SignOut();

        var log = Channel.CreateUnbounded<string>();
        var changes = Channel.CreateUnbounded<string>();
        await using var listener = new FirestoreListener(session, FirebaseConfig.Default, line => log.Writer.TryWrite(line));
        listener.Changed += (_, collection) => changes.Writer.TryWrite(collection);
        // Skips any other log line and returns the next one that starts with reconnecting.
        async Task<string> NextReconnectAsync()
        {
            while (true)
            {
                if (await NextAsync(log) is { } line && line.StartsWith("reconnecting", StringComparison.Ordinal))
                {
                    return line;
                }
            }
        }

        // Signed out, the stream cannot open: it is retried after 1 s, then 2 s.
        await listener.StartAsync(uid);
        Assert.Equal("reconnecting in 1s", await NextReconnectAsync());
        Assert.Equal("reconnecting in 2s", await NextReconnectAsync());
        await listener.StopAsync();

        // A stream that delivers its snapshot (CURRENT) resets the backoff: the second change
        // comes after CURRENT whichever way the first one came.
        await session.SignInAsync(email, "secret1");
        await listener.StartAsync(uid);
        foreach (var id in new[] { "x", "y" })
        {
            await firestore.SetAsync($"users/{uid}/rides/{id}", Ride);
            Assert.Equal("rides", await NextAsync(changes));
        }
        await listener.StopAsync();

        // Signed out again after a stream had connected, the first retry is at 1 s again, which
        // shows that the earlier CURRENT reset the delay.
        session.SignOut();
        await listener.StartAsync(uid);
        Assert.Equal("reconnecting in 1s", await NextReconnectAsync());
        await listener.StopAsync();

        // Stopped loops log nothing more, though the next retries would have come within 2 s.
        await Task.Delay(TimeSpan.FromSeconds(2.5));
        var rest = new List<string>();
        while (log.Reader.TryRead(out var line))
        {
            rest.Add(line);
        }
        Assert.DoesNotContain(rest, line => line.StartsWith("reconnecting", StringComparison.Ordinal));
    }
}
