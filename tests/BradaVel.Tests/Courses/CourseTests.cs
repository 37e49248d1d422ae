/*
 * Tests the Courses feature against StandInServer. It covers the listing that puts the rider's own
 * courses ahead of the bundled catalog, a load with no network and nothing cached, and
 * CourseRideViewModel riding a course through warm-up and the grades sent to the trainer to a
 * saved ride. Source joins the bundled catalog and the rider's course repository over one document
 * cache, as the app does. Each test opens its own in-memory SQLite cache, so no test sees
 * another's cached documents.
 */
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Courses;
using BradaVel.Presentation.Riding;
using BradaVel.Tests.Support;
using static BradaVel.Tests.Library.LibraryTests;

namespace BradaVel.Tests.Courses;

public sealed class CourseTests
{
    /// <summary>The Courses page's source as App.xaml.cs joins it.</summary>
    private static FirestoreCourseDataSource Source(FirestoreRestClient firestore, Rider rider, IDocumentCache cache) =>
        new(new BundledCourseCatalog(new BundledCourseRepository(firestore, cache).FetchAsync),
            new UserCourseRepository(firestore, rider.Uid, cache));

    /// <summary>
    /// Loads the bundled Harbour Hill course through a cache of its own, which is disposed once the
    /// course is returned.
    /// </summary>
    private static async Task<Course> HarbourHillAsync(Rider rider)
    {
        using var cache = new SqliteDocumentCache(":memory:");
        return (await Source(rider.Firestore, rider, cache).LoadAsync()).Courses!.Single(c => c.Id == "harbour-hill");
    }

    [Fact]
    public async Task CoursesListTheRidersOwnFirstThenTheBundledOnes()
    {
        var rider = await StandInServer.NewRiderAsync();
        using var cache = new SqliteDocumentCache(":memory:");
        var mine = new UserCourseRepository(rider.Firestore, rider.Uid, cache);
        var own = new Course { Id = "my-loop", Name = "My loop", Points = [new(0, 10), new(4000, 60)] };
        Assert.True((await mine.SaveAsync(own, 1_700_000_000_000)).Succeeded);

        var (courses, outcome) = await Source(rider.Firestore, rider, cache).LoadAsync();

        Assert.Equal(CourseLoadOutcome.Ok, outcome);
        // Record equality compares Points by list reference, so the with copy borrows own's list
        // to compare every other field, and the next line compares the points element by element.
        Assert.Equal(own, courses![0] with { Points = own.Points });
        Assert.Equal(own.Points, courses[0].Points);
        var harbour = courses.Single(c => c.Id == "harbour-hill");
        // Harbour Hill previews as 3.2 km long with elevation from 5 m to 62 m.
        Assert.Equal((3200, 5, 62), (CoursePreviewFactory.Preview(harbour).LengthMeters,
            CoursePreviewFactory.Preview(harbour).MinElevationMeters, CoursePreviewFactory.Preview(harbour).MaxElevationMeters));
        // The bundled course carries route coordinates, while a course built only from distance
        // and elevation points yields none.
        Assert.Equal(6, CourseRoute.Coordinates(harbour).Count);
        Assert.Empty(CourseRoute.Coordinates(courses[0]));

        Assert.True((await mine.DeleteAsync("my-loop")).Succeeded);
        // A fresh load after the delete no longer lists the rider's course.
        Assert.DoesNotContain((await Source(rider.Firestore, rider, cache).LoadAsync()).Courses!, c => c.Id == "my-loop");
    }

    [Fact]
    public async Task AnOfflineCatalogWithNothingCachedIsOfflineNotACrash()
    {
        var rider = await StandInServer.NewRiderAsync();
        using var cache = new SqliteDocumentCache(":memory:");

        // With the catalog unreachable and nothing cached, the load reports Offline with no course
        // list instead of throwing.
        Assert.Equal((null, CourseLoadOutcome.Offline), await Source(Offline(rider), rider, cache).LoadAsync());
    }

    [Fact]
    public async Task ACourseRiddenToItsEndIsSavedAsACourseRide()
    {
        var rider = await StandInServer.NewRiderAsync();
        var course = await HarbourHillAsync(rider);
        var grades = new List<double>();
        // grades.Add records each grade sent to the trainer, a warm-up of 300 s runs before the
        // course, and difficulty 0.5 scales the grades.
        var ride = new CourseRideViewModel(course, 250, 75, new SimulatedRideSensors(1), 1_700_000_000_000,
            () => Units.Metric, warmupSeconds: 300, sendGrade: grades.Add, difficultyFactor: 0.5);

        Assert.True(ride.Tick());
        // After one tick of the 300-second warm-up 4:59 remains, and no grade has been sent during
        // warm-up.
        Assert.Equal((CourseRidePhase.Warmup, "0.00 km", "Warm-up · 4:59 left"), (ride.Progress.Phase, ride.Distance, ride.PhaseLine));
        Assert.Empty(grades);
        // Skipping the warm-up moves the ride straight into the course phase.
        ride.SkipWarmup();
        Assert.Equal(CourseRidePhase.Course, ride.Progress.Phase);
        // The ride ends when Tick returns false; the counter fails the test rather than looping
        // forever if that never happens.
        var ticks = 0;
        while (ride.Tick()) Assert.True(++ticks < 3000);

        Assert.True(ride.IsFinished);
        Assert.Equal((1.0, "3.20 km", "57 m", "Course complete"), (ride.FractionComplete, ride.Distance, ride.Ascent, ride.PhaseLine));
        // The climb at 4.4 % and the descent at -4.6 % reach the trainer halved.
        Assert.Contains(2.2, grades);
        Assert.Contains(-2.3, grades);

        var rides = new RideRepository(rider.Firestore, rider.Uid);
        // Finishing through the store the app uses saves a Course activity named after the course,
        // with its full 3200 m as the distance.
        var completion = new RideCompletionViewModel(ride, new FirestoreRideStore(rides,
            new UserProfileRepository(rider.Firestore, rider.Uid), new TrainingPlanRepository(rider.Firestore, rider.Uid)), null, 75);
        await completion.FinishAsync();

        Assert.Equal(RideCompletionState.Saved, completion.State);
        var saved = Assert.Single((await rides.LoadAllAsync()).Value!.Value);
        Assert.Equal(("Harbour Hill", ActivityType.Course, 3200.0), (saved.Name, saved.ActivityType, saved.DistanceMeters));
    }

    [Fact]
    public async Task StoppingShortOfTheEndFinishesTheRideButNotTheCourse()
    {
        var course = new Course { Id = "flat", Name = "Flat", Points = [new(0, 0), new(10_000, 0)] };
        // Imperial units make the distance read in miles.
        var ride = new CourseRideViewModel(course, 200, 70, new SimulatedRideSensors(2), 0, () => Units.Imperial);
        for (var i = 0; i < 60; i++) Assert.True(ride.Tick());

        ride.Stop();

        // After Stop, Tick returns false, but with only part of the 10 km covered the course does
        // not count as finished.
        Assert.False(ride.Tick());
        Assert.False(ride.IsFinished);
        Assert.Equal("Ride finished", ride.PhaseLine);
        Assert.EndsWith(" mi", ride.Distance);
        Assert.InRange(ride.FractionComplete, 0.01, 0.99);
    }
}
