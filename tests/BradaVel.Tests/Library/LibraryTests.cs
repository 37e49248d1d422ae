/*
 * Exercises the workout library and the next-workout queue for a fresh rider per test.
 * FirestoreLibraryDataSource joins the bundled catalog, saved workouts and entitlement. It scales
 * percent-of-FTP targets to watts for the FTP passed to LoadAsync and reports Ok, OkFromCache or
 * Offline. LibraryViewModel sorts cards into titled sections and locks pro cards until the
 * entitlement document holds isPro. Offline writes go to the pending store, and
 * NextWorkoutRepository keeps one queued workout at a time.
 */
using System.Text.Json.Nodes;
using BradaVel.Backend;
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Library;
using BradaVel.Presentation.NextWorkouts;
using BradaVel.Tests.Support;
using Microsoft.Extensions.DependencyInjection;

namespace BradaVel.Tests.Library;

public sealed class LibraryTests
{
    /// <summary>
    /// The same fixed instant as the home fixtures, handed to the data source as its clock.
    /// </summary>
    private static readonly DateTimeOffset Now = new(2026, 5, 20, 8, 0, 0, TimeSpan.Zero);

    /// <summary>The library as App.xaml.cs joins it, over the given client and stores.</summary>
    private static FirestoreLibraryDataSource Library(FirestoreRestClient firestore, Rider rider, IDocumentCache cache, IPendingWriteStore pending) =>
        new(new BundledWorkoutCatalog(new BundledWorkoutRepository(firestore, cache).FetchAsync),
            new SavedWorkoutRepository(firestore, rider.Uid, cache, pending),
            new EntitlementRepository(firestore, rider.Uid, cache),
            () => Now);

    /// <summary>
    /// One 20-minute interval. Its percent is scaled by the FTP given to LoadAsync: 90% of 250 =
    /// 225 W, and 80% of 200 = 160 W.
    /// </summary>
    private static WorkoutDefinition Workout(string id, string name, float percentFtp) => new()
    {
        Id = id,
        Name = name,
        Intervals = [new WorkoutIntervalDef { Name = name, DurationSeconds = 1200, TargetPowerPercentFtp = percentFtp }],
    };

    /// <summary>A network that is down: every request fails before it leaves.</summary>
    internal static FirestoreRestClient Offline(Rider rider) =>
        new(new HttpClient(Network.Unreachable()), FirebaseConfig.Default, rider.Session);

    [Fact]
    public async Task LibraryScalesTheSeededCatalogKeepsProLockedAndSavesAndDeletes()
    {
        var rider = await StandInServer.NewRiderAsync();
        using var cache = new SqliteDocumentCache(":memory:");
        using var pending = new SqlitePendingWriteStore(":memory:");
        var library = Library(rider.Firestore, rider, cache, pending);
        // This save is made online, so it reaches the server and shows up in Saved below.
        Assert.True(await library.SaveAsync(Workout("my-sweet-spot", "My sweet spot", 90)));
        // Only a server-side verifier writes the entitlement; the rider's own write is refused.
        var grant = await rider.Firestore.SetAsync($"users/{rider.Uid()}/entitlement/current", new Dictionary<string, object?> { ["isPro"] = true });
        // The refusal comes back as an outcome value rather than an exception.
        Assert.Equal(FirestoreOutcome.PermissionDenied, grant.Outcome);

        var (content, outcome) = await library.LoadAsync(250);

        Assert.Equal(LibraryLoadOutcome.Ok, outcome);
        Assert.False(content!.Entitlement.IsPro);
        var ids = content.Catalog.Select(w => w.Workout.Id).ToList();
        // The catalog is ordered by rising intensity: endurance, then tempo, then VO2.
        Assert.True(ids.IndexOf("endurance-hour") < ids.IndexOf("tempo-3x10") && ids.IndexOf("tempo-3x10") < ids.IndexOf("vo2-5x3"));
        var endurance = content.Catalog.Single(w => w.Workout.Id == "endurance-hour");
        // Interval 1 of the endurance workout comes out at 170 W for FTP 250, which is 68%.
        Assert.Equal((WorkoutTier.Catalog, PowerZone.Endurance, 170), (endurance.Tier, endurance.Focus, endurance.Workout.Intervals[1].TargetPowerWatts));
        Assert.Equal(WorkoutTier.Pro, content.Catalog.Single(w => w.Workout.Id == "vo2-5x3").Tier);
        var saved = Assert.Single(content.Saved);
        Assert.Equal(("My sweet spot", 225), (saved.Name, saved.Intervals[0].TargetPowerWatts));

        Assert.True(await library.DeleteAsync("my-sweet-spot"));
        Assert.Empty((await library.LoadAsync(250)).Content!.Saved);
    }

    [Fact]
    public async Task AFreeRidersProCardIsLockedUntilTheServerGrantsPro()
    {
        var rider = await StandInServer.NewRiderAsync();
        using var cache = new SqliteDocumentCache(":memory:");
        using var pending = new SqlitePendingWriteStore(":memory:");
        var library = new LibraryViewModel(Library(rider.Firestore, rider, cache, pending), 250);
        // A local function, so each assertion reads the card from the sections as they stand after
        // the latest load.
        LibraryCard Vo2() => library.Sections.SelectMany(s => s.Cards).Single(c => c.Id == "vo2-5x3");

        await library.LoadAsync();

        Assert.Equal(["Endurance", "Tempo", "VO2Max"], library.Sections.Select(s => s.Title));
        Assert.Equal((true, "🔒"), (Vo2().IsLocked, Vo2().Badge));
        // A locked card yields no workout to start.
        Assert.Null(library.WorkoutFor("vo2-5x3"));

        // As the server-side purchase verifier writes it.
        var store = (await StandInServer.AppAsync()).Services.GetRequiredService<FirebaseStandIn.DocumentStore>();
        // Patching the server's DocumentStore directly skips the client path, so the grant lands
        // where the rider's own SetAsync could not. The value uses Firestore's typed-value JSON.
        store.Patch($"projects/{FirebaseConfig.Default.ProjectId}/databases/(default)/documents/users/{rider.Uid()}/entitlement/current",
            new JsonObject { ["isPro"] = new JsonObject { ["booleanValue"] = true } });
        await library.LoadAsync();

        Assert.Equal((false, ""), (Vo2().IsLocked, Vo2().Badge));
        Assert.Equal(288, library.WorkoutFor("vo2-5x3")!.Intervals[1].TargetPowerWatts);
    }

    [Fact]
    public async Task OfflineSavesAndDeletesAreQueuedAndAnUncachedCatalogIsAFailedBundledRead()
    {
        var rider = await StandInServer.NewRiderAsync();
        using var cache = new SqliteDocumentCache(":memory:");
        using var pending = new SqlitePendingWriteStore(":memory:");
        var offline = Library(Offline(rider), rider, cache, pending);

        // With nothing cached yet, the first offline load returns no content and the Offline
        // outcome.
        Assert.Equal((null, LibraryLoadOutcome.Offline), await offline.LoadAsync(200));

        Assert.True(await offline.SaveAsync(Workout("tempo", "Tempo", 80)));
        // The offline save still succeeds, by queueing one pending upsert under the rider's
        // savedWorkouts collection.
        var queued = Assert.Single(pending.Pending(rider.Uid()!, "savedWorkouts"));
        Assert.False(queued.IsDelete);
        var (content, outcome) = await offline.LoadAsync(200);
        // The queued save now comes back from the cache. The catalog was never fetched online, so
        // it is empty.
        Assert.Equal(LibraryLoadOutcome.OkFromCache, outcome);
        Assert.Empty(content!.Catalog);
        Assert.Equal(160, Assert.Single(content.Saved).Intervals[0].TargetPowerWatts);

        Assert.True(await offline.DeleteAsync("tempo"));
        // The delete is queued after the save, so the last pending entry is a delete.
        Assert.True(pending.Pending(rider.Uid()!, "savedWorkouts")[^1].IsDelete);
    }

    [Fact]
    public async Task QueueingReplacesTheNextWorkoutAndReportsTheDisplacedOne()
    {
        var rider = await StandInServer.NewRiderAsync();
        // rider.Uid is passed as a method group, so the repository reads the user id on each call.
        INextWorkoutStore store = new NextWorkoutRepository(rider.Firestore, rider.Uid);
        var tempo = Workout("tempo", "Tempo", 80);
        var threshold = Workout("threshold", "Threshold", 100);
        Assert.Null(await store.LoadAsync());

        var first = await store.QueueReplacingAsync(new NextWorkout(tempo.Id, tempo.Name, tempo));
        // The first queued workout has nothing to displace: the result is success with a null
        // displaced name.
        Assert.Equal((true, null), first);
        Assert.Equal("Chosen for your next ride", new NextWorkoutToast(tempo.Name, first.Displaced).Message);
        var second = await store.QueueReplacingAsync(new NextWorkout(threshold.Id, threshold.Name, threshold));
        Assert.Equal("Chosen for your next ride, replacing Tempo", new NextWorkoutToast(threshold.Name, second.Displaced).Message);

        var queued = await store.LoadAsync();
        // The queue stores percent targets, and ToWorkoutDefinition turns them into watts: 100% of
        // 250 = 250 W.
        Assert.Equal(("threshold", 250), (queued!.WorkoutId, queued.ToWorkoutDefinition(250)!.Intervals[0].TargetPowerWatts));
        // The queue is cleared only while the given id is still the queued one, so a stale id
        // leaves threshold in place.
        Assert.False(await store.ClearIfStillAsync("tempo"));
        Assert.NotNull(await store.LoadAsync());
        Assert.True(await store.ClearIfStillAsync("threshold"));
        Assert.Null(await store.LoadAsync());
    }
}
