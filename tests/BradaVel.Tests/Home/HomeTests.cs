/*
 * Drives HomeViewModel through its hero choices (plan session, ride recap, rest day, event day and
 * the day after, and suggestion), the week chart and the load outcomes. Most tests hand in-memory
 * rides and plans to FirestoreHomeDataSource's constructor with a fixed clock. The first and last
 * tests load through repositories for a fresh rider on the StandInServer, with in-memory SQLite
 * caches. All text assertions assume invariant culture, which the constructor sets.
 */
using System.Globalization;
using BradaVel.Backend;
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Home;
using BradaVel.Presentation.Riding;
using BradaVel.Tests.Support;
using static BradaVel.Tests.Home.Fixtures;

namespace BradaVel.Tests.Home;

public sealed class HomeTests
{
    /// <summary>
    /// Numbers such as "3.57 W/kg" are compared as literal text, so the culture is pinned before
    /// any view model formats them.
    /// </summary>
    public HomeTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Builds a home over in-memory data with FTP 250. The clock defaults to the fixed Now, and a
    /// test can pass a closure over a local so it can move time between Refresh calls.
    /// </summary>
    private static HomeViewModel Home(IReadOnlyList<Ride> rides, TrainingPlan? plan = null, Func<DateTimeOffset>? clock = null) =>
        new(new FirestoreHomeDataSource(new UserProfile { FtpWatts = 250 }, rides, plan), clock ?? (() => Now), RiderCalendar);

    [Fact]
    public async Task HomeShowsTodaysPlanSessionAndTheWeekFromTheStore()
    {
        var rider = await StandInServer.NewRiderAsync();
        // Each ":memory:" store gets its own empty SQLite database, which lasts only as long as
        // the disposable.
        using var cache = new SqliteDocumentCache(":memory:");
        using var pending = new SqlitePendingWriteStore(":memory:");
        var profiles = new UserProfileRepository(rider.Firestore, () => rider.Session.UserId, cache);
        var rides = new RideRepository(rider.Firestore, () => rider.Session.UserId, cache, pending);
        var plans = new TrainingPlanRepository(rider.Firestore, () => rider.Session.UserId, cache);
        // FTP 250 and 70 kg give the stat line's 250 / 70 = 3.57 W/kg.
        Assert.True((await profiles.SaveSettingsAsync(new UserProfile { FtpWatts = 250, WeightKg = 70 })).Succeeded);
        // The rides are one, two and six days back. Under Monday-first weeks only the first two
        // fall in this week: 2 rides, 60 + 90 = 150 min (2:30), and 80 + 100 = 180 TSS.
        foreach (var ride in new[] { Ride(1, 60, 80), Ride(2, 90, 100), Ride(6, 60, 50) })
        {
            Assert.True((await rides.SaveAsync(ride)).Succeeded);
        }
        var threshold = Workout("Threshold", 60, 95);
        // Monday's session is already linked to a ride and Wednesday's falls today, so the hero is
        // today's session, the plan's second.
        Assert.True((await plans.SaveAsync(ActivePlan(Session("mon", -2, threshold, "r"), Session("wed", 0, threshold), Session("fri", 2, threshold)))).Succeeded);

        // LoadAsync returns the data source and the outcome separately. The source is null when
        // the load fails, which is why it is used with the null-forgiving operator.
        var (source, outcome) = await FirestoreHomeDataSource.LoadAsync(profiles, rides, plans,
            entitlements: new EntitlementRepository(rider.Firestore, () => rider.Session.UserId, cache));
        var home = new HomeViewModel(source!, () => Now, RiderCalendar);

        Assert.Equal(HomeLoadOutcome.Ok, outcome);
        Assert.Equal(HomeHero.PlanSession, home.Hero);
        Assert.Equal("Training plan · Week 1 · Workout 2", home.HeroContext);
        Assert.Equal(new RidePlanContext("plan1", "wed"), home.StartRequest!.Plan);
        Assert.Equal("250 FTP · 70 kg · 3.57 W/kg", home.StatLine);
        Assert.Equal("2 rides · 2:30 · 180 TSS", home.WeekTotals);
        // 50 TSS on the 14th, 100 and 80 on the two days before today: CTL 5.16, ATL 23.12.
        Assert.Equal("CTL 5 · ATL 23 · form -18", home.FormLine);
        // Recent lists rides newest first and includes rides from before this week.
        Assert.Equal(["Ride 1", "Ride 2", "Ride 6"], home.Recent.Select(r => r.Name));
        Assert.False(home.CanOpenCoach);
    }

    [Fact]
    public void TodaysRideIsRecappedWithItsPowerThinnedForTheChart()
    {
        // 1000 samples alternate between 200 W and 100 W. The recap keeps 500 points and each
        // reads 150 W, so every chart point is the mean of one pair.
        var samples = Enumerable.Range(0, 1000).Select(s => new RecordedDataPoint(0, s, s % 2 == 0 ? 200 : 100, 140, 90, 200));
        var ride = Ride(0, 20, 30) with { DataPointsJson = System.Text.Json.JsonSerializer.Serialize(samples) };

        // A ride that started today (daysAgo 0) turns the hero into a recap rather than a
        // suggestion, and no start request is offered.
        var home = Home([ride, Ride(3, 60, 50)]);

        Assert.Equal(HomeHero.Recap, home.Hero);
        Assert.Same(ride, home.RecapRide);
        Assert.Equal(["moving", "TSS", "W avg"], home.RecapStats.Select(s => s.Label));
        Assert.Equal(500, home.RecapSamples.Count);
        Assert.All(home.RecapSamples, s => Assert.Equal(150, s.PowerWatts));
        Assert.Null(home.StartRequest);
    }

    [Fact]
    public void RestDaySaysWhyAndWhatComesNextWithTheWeeksFormOutlook()
    {
        // Yesterday's Threshold and Friday's Long ride leave today, Wednesday, empty, which makes
        // it a rest day.
        var plan = ActivePlan(Session("tue", -1, Workout("Threshold", 60, 95)), Session("fri", 2, Workout("Long ride", 90, 65)));

        var home = Home([Ride(1, 60, 80)], plan);

        Assert.Equal(HomeHero.RestDay, home.Hero);
        Assert.Equal("Build · Rest day", home.HeroContext);
        Assert.StartsWith("Recovery after yesterday's Threshold", home.SuggestedRationale);
        Assert.EndsWith("\nNext: Long ride · 90 min · Friday", home.SuggestedRationale);
        // Four rows run from Thursday to Sunday, so Friday's Long ride is second. The form outlook
        // has one point per row and ends "by Sunday".
        Assert.Equal(["Rest", "Long ride", "Rest", "Rest"], home.RestWeekRows.Select(r => r.Workout));
        Assert.Equal(4, home.RestOutlook.Count);
        Assert.Equal("by Sunday", home.RestFormBy);
        Assert.Null(home.StartRequest);
    }

    [Fact]
    public void EventDayThenTheDayAfterFlagsThePlanToComplete()
    {
        // The session sits four days before Now. The clock first starts on that same day, so the
        // session is today's and the event at Now is four days off, as the ribbon shows.
        var plan = ActivePlan(Session("sat", -4, Workout("Openers", 45, 70)));
        plan.Kind = PlanKind.BigRide;
        plan.Event = new PlanEvent { DateMillis = Now.ToUnixTimeMilliseconds(), Summary = "Gran fondo, 120 km" };
        // The clock closure reads this local, so reassigning it and then calling Refresh moves the
        // view model's time.
        var now = Now.AddDays(-4);
        var home = Home([], plan, () => now);
        Assert.Equal(HomeHero.PlanSession, home.Hero);
        Assert.Equal("Gran fondo, 120 km · in 4 days — this week is about arriving fresh", home.Ribbon);

        now = Now;
        home.Refresh();
        Assert.Equal(HomeHero.EventDay, home.Hero);
        Assert.StartsWith("Gran fondo, 120 km\n", home.SuggestedRationale);
        // On the event day no plan is flagged to complete. On the day after, the plan's id is
        // offered.
        Assert.Null(home.PlanToComplete);

        now = Now.AddDays(1);
        home.Refresh();
        Assert.Equal(HomeHero.AfterEvent, home.Hero);
        Assert.Equal("plan1", home.PlanToComplete);
    }

    [Fact]
    public void SuggestionFollowsFormAndAFirstRiderStartsEasy()
    {
        // With no rides at all, the suggestion is a 45-minute ride and the plan-week offer is
        // shown.
        var first = Home([]);
        Assert.Equal(HomeHero.Suggestion, first.Hero);
        Assert.StartsWith("No rides yet", first.SuggestedRationale);
        Assert.Equal(45 * 60, first.SuggestedWorkout!.TotalDurationSeconds);
        Assert.True(first.OfferPlanWeek);

        // Ten hard days in a row leave the rider deep in fatigue: a short recovery spin.
        var tired = Home([.. Enumerable.Range(1, 10).Select(d => Ride(d, 120, 150))]);
        Assert.Equal("Recovery spin", tired.SuggestedName);
        Assert.Equal(30 * 60, tired.SuggestedWorkout!.TotalDurationSeconds);
        // 125 W is 50% of the 250 W FTP.
        Assert.Equal(125, tired.SuggestedWorkout.Intervals[1].TargetPowerWatts);
        Assert.NotNull(tired.StartRequest);
    }

    [Fact]
    public void WeekChartPagesBackButNotPastThisWeek()
    {
        // The two rides eight days back land on last week's Tuesday: a 30-minute outdoor ride and
        // a 45-minute workout.
        var home = Home([Ride(1, 60, 80), Ride(8, 30, 20, ActivityType.Outdoor), Ride(8, 45, 40)]);
        Assert.Equal("This week", home.WeekTitle);
        // Paging forward from the current week is refused, and the offset stays at 0.
        home.ShowNextWeek();
        Assert.Equal(0, home.WeekOffset);

        home.ShowPreviousWeek();

        Assert.Equal("Last week", home.WeekTitle);
        Assert.True(home.CanShowNextWeek);
        Assert.Equal("2", home.WeekRides);
        Assert.Equal([ActivityType.Workout, ActivityType.Outdoor], home.WeekLegend);
        var tuesday = home.WeekDays[1];
        // Segments are in seconds (45 min = 2700, 30 min = 1800) and follow the WeekLegend's order
        // of types, not the order the rides were given in.
        Assert.Equal([(ActivityType.Workout, 2700), (ActivityType.Outdoor, 1800)], tuesday.Segments);
        // The current week still decides the plan offer.
        Assert.False(home.OfferPlanWeek);
    }

    [Fact]
    public async Task SignedOutAndOfflineLoadsGiveNoHomeButSayWhy()
    {
        var rider = await StandInServer.NewRiderAsync();
        // A user id getter that returns null gives no Home and the SignedOut outcome.
        var signedOut = await FirestoreHomeDataSource.LoadAsync(
            new UserProfileRepository(rider.Firestore, () => null), new RideRepository(rider.Firestore, () => null));
        // Network.Unreachable fails every request, and LoadAsync reports that as Offline.
        var offline = new FirestoreRestClient(new HttpClient(Network.Unreachable()), FirebaseConfig.Default, rider.Session);
        var unreachable = await FirestoreHomeDataSource.LoadAsync(
            new UserProfileRepository(offline, () => rider.Session.UserId), new RideRepository(offline, () => rider.Session.UserId));

        Assert.Null(signedOut.Home);
        Assert.Equal(HomeLoadOutcome.SignedOut, signedOut.Outcome);
        Assert.Null(unreachable.Home);
        Assert.Equal(HomeLoadOutcome.Offline, unreachable.Outcome);
    }
}
