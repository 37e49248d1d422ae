using BradaVel.Backend;
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Ble;
using BradaVel.Core.Data;
using BradaVel.Tests.Support;

namespace BradaVel.Tests.Firebase;

public sealed class RepositoryTests : IDisposable
{
    private readonly string directory = Directory.CreateTempSubdirectory("bradavel-").FullName;
    private readonly Network network = new();
    private readonly SqliteDocumentCache cache;
    private readonly SqlitePendingWriteStore pending;

    public RepositoryTests()
    {
        cache = new SqliteDocumentCache(Path.Combine(directory, "cache.db"));
        pending = new SqlitePendingWriteStore(Path.Combine(directory, "pending-writes.db"));
    }

    public void Dispose()
    {
        cache.Dispose();
        pending.Dispose();
        Directory.Delete(directory, recursive: true);
    }

    /// <summary>The rider's Firestore client over a network the test can cut; the session keeps working.</summary>
    private FirestoreRestClient Firestore(Rider rider) =>
        new(new HttpClient(network), FirebaseConfig.Default, rider.Session);

    private static Ride Ride(string name, long startedAtMillis) =>
        new() { Name = name, StartedAtMillis = startedAtMillis, DurationSeconds = 3600, AvgPowerWatts = 180, Tss = 55.5 };

    [Fact]
    public async Task ProfileLoadsDefaultsThenSavedSettingsBuildAndPairedNames()
    {
        var rider = await StandInServer.NewRiderAsync();
        var profiles = new UserProfileRepository(rider.Firestore, () => rider.Session.UserId, cache);
        Assert.Equal(new UserProfile(), (await profiles.LoadAsync()).Value!.Value);

        var edited = new UserProfile { FtpWatts = 265, Units = Units.Imperial, HasRiderNumbers = true, FirstDayOfTheWeek = FirstDayOfTheWeek.Sunday };
        Assert.True((await profiles.SaveSettingsAsync(edited)).Succeeded);
        Assert.True(await profiles.RecordClientBuildAsync(edited, new ClientBuild("1.4.0", "77")));
        var loaded = (await profiles.LoadAsync()).Value!;
        Assert.Equal((edited with { ThisClientBuild = new ClientBuild("1.4.0", "77") }, Freshness.Live), (loaded.Value, loaded.Freshness));
        Assert.False(await profiles.RecordClientBuildAsync(loaded.Value, new ClientBuild("1.4.0", "77")));

        var user = $"users/{rider.Uid()}";
        await profiles.SetPairedDeviceAsync(DeviceType.SmartTrainer, "KICKR CORE");
        Assert.Equal("KICKR CORE", (await rider.Firestore.GetAsync(user)).Value!.Fields["pairedTrainerName"]);
        await profiles.SetPairedDeviceAsync(DeviceType.SmartTrainer, null);
        Assert.Null((await rider.Firestore.GetAsync(user)).Value!.Fields["pairedTrainerName"]);
    }

    [Fact]
    public async Task OfflineProfileComesFromTheCache()
    {
        var rider = await StandInServer.NewRiderAsync();
        var profiles = new UserProfileRepository(Firestore(rider), () => rider.Session.UserId, cache);
        await profiles.SaveSettingsAsync(new UserProfile { FtpWatts = 240 });
        await profiles.LoadAsync();

        network.Down = true;
        var offline = (await profiles.LoadAsync()).Value!;
        Assert.Equal((240, Freshness.Cached), (offline.Value.FtpWatts, offline.Freshness));
    }

    [Fact]
    public async Task RidesAreSavedListedLoadedAndDeletedLive()
    {
        var rider = await StandInServer.NewRiderAsync();
        var rides = new RideRepository(rider.Firestore, () => rider.Session.UserId, cache, pending);
        var morning = (await rides.SaveAsync(Ride("Morning", 1_000))).Value!;
        await rides.SaveAsync(Ride("Evening", 2_000));
        Assert.False(morning.Queued);

        var all = (await rides.LoadAllAsync()).Value!;
        Assert.Equal(Freshness.Live, all.Freshness);
        Assert.Equal(["Evening", "Morning"], all.Value.Select(r => r.Name));
        Assert.Equal(Ride("Morning", 1_000) with { Id = morning.Id }, (await rides.LoadAsync(morning.Id)).Value);
        Assert.True((await rider.Firestore.SetAsync($"users/{rider.Uid()}/rides/undated", new Dictionary<string, object?> { ["name"] = "Undated" })).Succeeded);
        Assert.Equal(FirestoreOutcome.Error, (await rides.LoadAsync("undated")).Outcome);

        Assert.True((await rides.DeleteAsync(morning.Id)).Succeeded);
        Assert.Equal(FirestoreOutcome.Missing, (await rides.LoadAsync(morning.Id)).Outcome);
    }

    [Fact]
    public async Task OfflineRidesComeFromTheCacheAndQueuedWritesReplayInOrder()
    {
        var rider = await StandInServer.NewRiderAsync();
        var uid = rider.Uid()!;
        var rides = new RideRepository(Firestore(rider), () => rider.Session.UserId, cache, pending);
        await rides.SaveAsync(Ride("Live", 1_000));
        await rides.LoadAllAsync();

        network.Down = true;
        var queued = (await rides.SaveAsync(Ride("First draft", 2_000))).Value!;
        await rides.SaveAsync(Ride("Final", 2_000) with { Id = queued.Id });
        // A write the server refuses is dropped on replay without holding up the rest.
        pending.Enqueue(uid, "entitlement", "current", new Dictionary<string, object?> { ["isPro"] = true });
        await rides.SaveAsync(Ride("Later", 3_000));
        Assert.True(queued.Queued);
        var offline = (await rides.LoadAllAsync()).Value!;
        Assert.Equal(Freshness.Cached, offline.Freshness);
        Assert.Equal(["Later", "Final", "Live"], offline.Value.Select(r => r.Name));
        Assert.Equal(0, await rides.FlushPendingAsync());

        network.Down = false;
        Assert.Equal(3, await rides.FlushPendingAsync());
        Assert.Empty(pending.Pending(uid));
        var server = (await rider.Firestore.ListAsync($"users/{uid}/rides")).Value!;
        Assert.Equal(["Final", "Later", "Live"], server.Select(d => (string)d.Fields["name"]!).Order());
        Assert.Equal(FirestoreOutcome.Missing, (await rider.Firestore.GetAsync($"users/{uid}/entitlement/current")).Outcome);
    }
}
