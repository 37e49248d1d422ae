using System.Globalization;
using BradaVel.Backend;
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.History;
using BradaVel.Tests.Home;
using BradaVel.Tests.Support;
using static BradaVel.Tests.Home.Fixtures;

namespace BradaVel.Tests.History;

public sealed class HistoryTests
{
    public HistoryTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

    private static FirestoreHistoryDataSource Source(FirestoreRestClient firestore, Func<string?> uid, IDocumentCache? cache = null) =>
        new(new RideRepository(firestore, uid, cache), new UserCourseRepository(firestore, uid, cache), () => new UserProfile(), () => Now);

    [Fact]
    public async Task HistoryGroupsRidesByLocalMonthAndKeepsOneRideCoursesAndDeletes()
    {
        var rider = await StandInServer.NewRiderAsync();
        var rides = new RideRepository(rider.Firestore, () => rider.Session.UserId);
        // 22:30 UTC on 30 April is already 1 May in the rider's zone.
        var lateApril = Ride(0, 60, 70.5, ActivityType.Outdoor) with
        {
            Name = "Night ride",
            StartedAtMillis = new DateTimeOffset(2026, 4, 30, 22, 30, 0, TimeSpan.Zero).ToUnixTimeMilliseconds(),
            Source = RideSource.Imported,
        };
        var ids = new List<string>();
        foreach (var ride in new[] { Ride(1, 60, 80), lateApril, Ride(40, 30, 40) })
        {
            ids.Add((await rides.SaveAsync(ride)).Value!.Id);
        }
        var source = Source(rider.Firestore, () => rider.Session.UserId);
        var history = new HistoryViewModel(source, () => Now, Zone);

        await history.LoadAsync();

        Assert.Equal(["May 2026", "April 2026"], history.Months.Select(m => m.Title));
        Assert.Equal("2 rides · 2:00 · 151 TSS", history.Months[0].Totals);
        Assert.Equal("1 ride · 0:30 · 40 TSS", history.Months[1].Totals);
        var night = history.Months[0].Rides[1];
        Assert.Equal("Night ride", night.Name);
        Assert.Equal("Fri 1 May", night.When);
        Assert.Equal("Outdoor ride · Imported", night.Kind);
        Assert.EndsWith(" moving · 71 TSS · 180 W avg", night.Summary);
        Assert.Equal(string.Empty, history.Status);

        Assert.Equal("Night ride", (await source.LoadAsync(ids[1]))!.Name);
        Assert.True(await source.DeleteAsync(ids[1]));
        await history.LoadAsync();
        Assert.Equal(2, history.RideCount);

        var course = new Course { Id = "loop", Name = "Hill loop", Points = [new(0, 100), new(5000, 180)] };
        Assert.True(await source.SaveCourseAsync(course));
        var courses = await new UserCourseRepository(rider.Firestore, () => rider.Session.UserId).LoadAllAsync();
        Assert.Equal("Hill loop", Assert.Single(courses.Value!.Value).Name);
    }

    [Fact]
    public async Task StatusSaysWhyThereAreNoRidesOrThatTheyAreCached()
    {
        var rider = await StandInServer.NewRiderAsync();
        var offline = new FirestoreRestClient(new HttpClient(Network.Unreachable()), FirebaseConfig.Default, rider.Session);
        using var cache = new SqliteDocumentCache(":memory:");

        async Task<HistoryViewModel> Load(FirestoreRestClient firestore, Func<string?> uid)
        {
            var history = new HistoryViewModel(Source(firestore, uid, cache), () => Now, Zone);
            await history.LoadAsync();
            return history;
        }

        Assert.Equal("No rides yet. Finish one and it will show up here.", (await Load(rider.Firestore, () => rider.Session.UserId)).Status);
        Assert.Equal("Your session expired. Sign out and back in.", (await Load(rider.Firestore, () => null)).Status);
        Assert.Equal("Could not reach the server. Your rides will appear once you are back online.", (await Load(offline, () => rider.Session.UserId)).Status);

        await new RideRepository(rider.Firestore, () => rider.Session.UserId).SaveAsync(Ride(1, 60, 80));
        await Load(rider.Firestore, () => rider.Session.UserId);
        var cached = await Load(offline, () => rider.Session.UserId);
        Assert.Equal("Offline — showing your rides as of the last time you were connected.", cached.Status);
        Assert.Equal(1, cached.RideCount);
    }
}
