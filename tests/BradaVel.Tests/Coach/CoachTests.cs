/*
 * Runs the coaching layer over a PlanRig, with the AI answered by ScriptedAi or by the rig's own
 * AI: FirestoreCoachDataSource loading a rider's context and consent, the chat session, week and
 * big-ride planning, and ride review. Most tests build the source through Coach, which reads the
 * user id from the rig's session on each call, so signing out makes later loads and writes fail.
 * The last two tests drive the chat service, planners and reviewer directly. They check turn
 * accounting, the rejection of AI answers whose sessions do not fit the allowed days, and that AI
 * errors reach the caller word for word.
 */
using System.Text.Json.Nodes;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Activity;
using BradaVel.Core.Ai;
using BradaVel.Core.Coach;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;
using BradaVel.Tests.Plans;

namespace BradaVel.Tests.Coaching;

public sealed class CoachTests
{
    /// <summary>
    /// Weeks start on Monday in the local zone, the same zone Coach hands the data source, so the
    /// tests' day checks and the planner's days agree.
    /// </summary>
    private static readonly TrainingCalendar Calendar = new(TimeZoneInfo.Local, DayOfWeek.Monday);

    /// <summary>The coach data source as App.xaml.cs builds it, over the rig's rider and the stand-in AI.</summary>
    private static FirestoreCoachDataSource Coach(PlanRig rig) => new(
        rig.Profiles, rig.Rides,
        new SavedWorkoutRepository(rig.Firestore, () => rig.Rider.Session.UserId, rig.Cache),
        rig.Plans,
        new NextWorkoutRepository(rig.Firestore, () => rig.Rider.Session.UserId),
        rig.Ai,
        new AiWorkoutChatService(rig.Ai, () => DateTimeOffset.UtcNow),
        () => DateTimeOffset.UtcNow,
        TimeZoneInfo.Local);

    /// <summary>
    /// Four one-second samples at 100, 200, 240 and 300 W with FTP 250 and NP 230; daysAgo moves
    /// the start back so the ride counts as recent history.
    /// </summary>
    private static Ride Ride(string name, int daysAgo) => new()
    {
        Name = name,
        StartedAtMillis = DateTimeOffset.UtcNow.AddDays(-daysAgo).ToUnixTimeMilliseconds(),
        DurationSeconds = 4,
        FtpWatts = 250,
        NormalizedPowerWatts = 230,
        DataPointsJson = "[" + string.Join(",", new[] { 100, 200, 240, 300 }.Select((w, i) => $$"""{"elapsedSeconds":{{i}},"powerWatts":{{w}}}""")) + "]",
    };

    [Fact]
    public async Task CoachLoadsTheRidersContextAndRecordsConsent()
    {
        using var rig = await PlanRig.NewAsync();
        // One saved ride is enough for HasHistory to be true and for the prompt block to name the
        // ride.
        Assert.True((await rig.Rides.SaveAsync(Ride("Threshold", 1))).Succeeded);
        var coach = Coach(rig);

        // LoadAsync gives null when nobody is signed in, so the ! rests on the rig's rider still
        // being signed in here.
        var context = (await coach.LoadAsync())!;

        Assert.Equal(250, context.Profile.FtpWatts);
        Assert.True(context.HasHistory);
        Assert.Null(context.ActivePlan);
        Assert.Contains("FTP 250 W", context.Athlete.PromptBlock);
        Assert.Contains("Threshold", context.Athlete.PromptBlock);

        Assert.Null(context.Profile.AiConsentGrantedAtMillis);
        // Consent is checked by reading the profile back from the repository, because the context
        // loaded above still holds the value from before the grant.
        Assert.True(await coach.GrantConsentAsync());
        Assert.NotNull((await rig.Profiles.LoadAsync()).Value!.Value.AiConsentGrantedAtMillis);

        // After sign-out the user-id delegates in Coach yield no user, so granting consent returns
        // false and loading returns null, and neither throws.
        rig.Rider.Session.SignOut();
        Assert.False(await coach.GrantConsentAsync());
        Assert.Null(await coach.LoadAsync());
    }

    [Fact]
    public async Task ChatTurnProposesAWorkoutAtTheRidersFtpThatCanBeSaved()
    {
        using var rig = await PlanRig.NewAsync();
        var coach = Coach(rig);
        var chat = coach.StartSession((await coach.LoadAsync())!);
        // With no rides saved, the opener says so and offers no workout.
        Assert.Contains("no rides", chat.Opener.Text);
        Assert.Null(chat.Opener.Workout);

        var turn = await chat.SendAsync("45 minutes of tempo, please");

        Assert.Null(turn.Error);
        var workout = turn.Reply!.Workout!;
        // The bounds are 40 % and 150 % of the 250 W FTP, so the proposed watts must be scaled
        // from the rider's FTP.
        Assert.All(workout.Intervals, step => Assert.InRange(step.TargetPowerWatts, 100, 375));
        // A session starts with ten turns, and the one successful turn used one of them.
        Assert.Equal(9, chat.TurnsRemaining);
        Assert.True(await coach.SaveWorkoutAsync(workout));
    }

    [Fact]
    public async Task WeekIsPlannedOverTheRestOfTheWeekAndAcceptingItReplacesTheActivePlan()
    {
        using var rig = await PlanRig.NewAsync();
        Assert.True((await rig.Plans.SaveAsync(PlanRig.Plan("old", "s1"))).Succeeded);
        var coach = Coach(rig);
        var context = (await coach.LoadAsync())!;
        var today = Calendar.DayOf(DateTimeOffset.UtcNow);
        // This gives the Sunday that ends the Monday-started week: on a Wednesday (DayOfWeek 3) it
        // is (7 - 3) % 7 = 4 days on, and on a Sunday (0) it is today.
        var sunday = today.AddDays((7 - (int)today.DayOfWeek) % 7);

        var result = await coach.PlanWeekAsync(context.Athlete, 250, 1);

        var week = result.Week!.Plan;
        Assert.Equal(PlanKind.RollingWeek, week.Kind);
        // Every session falls between today and that Sunday, never in a later week.
        Assert.All(week.ScheduledWorkouts, s => Assert.InRange(Calendar.DayOfEpochMillis(s.ScheduledDateMillis), today, sunday));
        // Accepting marks the earlier active plan Abandoned and stores the new week as the single
        // active rolling week with the same number of sessions.
        Assert.True(await coach.AcceptWeekAsync(result.Week));
        var all = (await rig.Plans.LoadAllAsync(250)).Value!;
        Assert.Equal(PlanStatus.Abandoned, all.Single(p => p.Id == "old").Status);
        Assert.Equal(week.ScheduledWorkouts.Count, all.Single(p => p.Status == PlanStatus.Active && p.Kind == PlanKind.RollingWeek).ScheduledWorkouts.Count);
    }

    [Fact]
    public async Task BigRideIsPlannedUpToItsEveAndPassesTheDayAfter()
    {
        using var rig = await PlanRig.NewAsync();
        var coach = Coach(rig);
        var now = DateTimeOffset.UtcNow;
        // The event is five days out, with a three-point profile that must come back from storage
        // unchanged.
        var ride = new BigRideRequest("Gran fondo", now.AddDays(5).ToUnixTimeMilliseconds(), [100, 350.5, 220]);

        var result = await coach.PlanBigRideAsync(ride, (await coach.LoadAsync())!.Athlete, 250);

        var plan = result.Week!.Plan;
        Assert.Equal((PlanKind.BigRide, "Gran fondo"), (plan.Kind, plan.Event!.Summary));
        // Sessions run from today to day four, the eve of the event, and none lands on the event
        // day.
        Assert.All(plan.ScheduledWorkouts, s => Assert.InRange(Calendar.DayOfEpochMillis(s.ScheduledDateMillis), Calendar.DayOf(now), Calendar.DayOf(now.AddDays(4))));
        Assert.True(await coach.AcceptWeekAsync(result.Week));
        var stored = (await rig.Plans.LoadActiveAsync(250)).Value!.Value!;
        Assert.Equal([100, 350.5, 220], stored.Event!.Profile);
        // HasPassed stays false on the event day itself and turns true on the day after.
        Assert.False(BigRideCoach.HasPassed(stored, now.AddDays(5), Calendar));
        Assert.True(BigRideCoach.HasPassed(stored, now.AddDays(6), Calendar));
    }

    [Fact]
    public async Task RideIsReviewedFromItsAnalysis()
    {
        using var rig = await PlanRig.NewAsync();
        var coach = Coach(rig);
        var ride = Ride("Over-unders", 0);
        // Each sample lands in a different zone: 100, 200, 240 and 300 W are 40, 80, 96 and 120 %
        // of 250 W.
        var analysis = ActivityAnalysis.Of(ride);
        Assert.Equal([PowerZone.Recovery, PowerZone.Tempo, PowerZone.Threshold, PowerZone.VO2Max], analysis.ZoneSeconds.Keys.Order());
        // The intensity factor is 230 / 250 = 0.92.
        Assert.Equal(0.92, analysis.IntensityFactor);

        var review = await coach.ReviewAsync(ride, analysis, (await coach.LoadAsync())!.Athlete, hasPlan: true);

        Assert.Null(review.Error);
        Assert.False(string.IsNullOrWhiteSpace(review.Review));
    }

    [Fact]
    public async Task ChatStopsAtItsTurnLimitAndAFailedTurnCostsNoTurn()
    {
        // answer is a captured local, so assigning it again further down changes what ScriptedAi
        // returns on later calls.
        var answer = AiAnswer.Failed("The coach is not available right now (503).");
        var ai = new ScriptedAi(_ => answer);
        var chat = new AiWorkoutChatService(ai, () => DateTimeOffset.UtcNow).StartSession(250, 12, true, new AthleteContext("Athlete: FTP 250 W."));
        Assert.Contains("fresh", chat.Opener.Text);

        // A failed AI call comes back with the AI's error text unchanged.
        Assert.Equal(answer.Error, (await chat.SendAsync("hi")).Error);
        // A reply whose workout step asks for 300 % of FTP also comes back as an error.
        answer = Reply(new JsonObject { ["durationMinutes"] = 20, ["percentFtp"] = 300 });
        Assert.NotNull((await chat.SendAsync("hi")).Error);
        // Neither failed turn was charged, so all ten turns remain.
        Assert.Equal(10, chat.TurnsRemaining);

        // Replies carrying only a message are valid, and ten of them use up every turn.
        answer = Reply(null);
        for (var turn = 0; turn < 10; turn++)
        {
            Assert.Equal("Easy spin.", (await chat.SendAsync("and now?")).Reply!.Text);
        }

        // Past the limit the session returns an error without calling the AI, so the call count
        // stays the same and no reply is given.
        var calls = ai.Calls;
        var over = await chat.SendAsync("one more");
        Assert.Equal((0, calls), (chat.TurnsRemaining, ai.Calls));
        Assert.Null(over.Reply);
        Assert.NotNull(over.Error);
    }

    [Fact]
    public async Task WeekAndBigRideAnswersThatDoNotFitTheDaysFail()
    {
        // The clock is fixed to a Monday morning in UTC, so the window's days and the epoch
        // conversions depend on neither the machine's zone nor the day the test runs.
        var monday = new DateTimeOffset(2026, 5, 18, 9, 0, 0, TimeSpan.Zero);
        var utc = new TrainingCalendar(TimeZoneInfo.Utc, DayOfWeek.Monday);
        var athlete = new AthleteContext("Athlete: FTP 250 W.");
        // Week plans one 30-minute session at 80 % FTP on each given date, inside a three-day
        // window that starts two days after that Monday. It returns the error, or else the
        // scheduled days of the month joined by commas.
        async Task<string?> Week(params string[] dates)
        {
            var sessions = new JsonArray([.. dates.Select(d => (JsonNode)new JsonObject { ["date"] = d, ["workout"] = Workout(30, 80) })]);
            var coach = new RollingWeekCoach(new RollingWeekPlanner(ScriptedAi.Json(new JsonObject { ["sessions"] = sessions }.ToJsonString())));
            var result = await coach.PlanAsync(athlete, 250, monday, utc, 1, new RollingWeekWindow(new DateOnly(2026, 5, 20), 3));
            return result.Error ?? string.Join(",", result.Week!.Plan.ScheduledWorkouts.Select(s => utc.DayOfEpochMillis(s.ScheduledDateMillis).Day));
        }

        // Sessions given out of order come back sorted by day.
        Assert.Equal("20,22", await Week("2026-05-22", "2026-05-20"));
        // A day used twice, a day past the window's third day, and no sessions at all each fail.
        Assert.Contains("did not fit", await Week("2026-05-20", "2026-05-20"));
        Assert.Contains("did not fit", await Week("2026-05-23"));
        Assert.Contains("no sessions", await Week());

        // This ScriptedAi throws on any request, so each failure that follows shows the coach
        // rejected the input before asking the AI; here the window starts before the Monday.
        var unused = new ScriptedAi(_ => throw new InvalidOperationException("no request expected"));
        Assert.NotNull((await new RollingWeekCoach(new RollingWeekPlanner(unused)).PlanAsync(athlete, 250, monday, utc, 1, new RollingWeekWindow(new DateOnly(2026, 5, 10), 7))).Error);
        var bigRide = new BigRideCoach(new EventWeekPlanner(unused));
        // An event on the same day, or fifteen days out, is likewise refused before any request is
        // made.
        foreach (var days in new[] { 0, 15 })
        {
            Assert.NotNull((await bigRide.PlanAsync(new BigRideRequest("Fondo", monday.AddDays(days).ToUnixTimeMilliseconds(), []), athlete, 250, monday, utc)).Error);
        }

        // A declined answer's text passes unchanged through both the reviewer and the big-ride
        // coach.
        var failing = new ScriptedAi(_ => AiAnswer.Failed("The coach declined to answer that."));
        Assert.Equal("The coach declined to answer that.", (await new ActivityReviewer(failing).ReviewAsync(Ride("Ride", 0), ActivityAnalysis.Of(Ride("Ride", 0)), athlete, false, TimeZoneInfo.Utc)).Error);
        Assert.Equal("The coach declined to answer that.", (await new BigRideCoach(new EventWeekPlanner(failing)).PlanAsync(new BigRideRequest("Fondo", monday.AddDays(3).ToUnixTimeMilliseconds(), []), athlete, 250, monday, utc)).Error);
    }

    /// <summary>
    /// A named workout with a single interval of the given minutes and percent of FTP.
    /// </summary>
    private static JsonObject Workout(int minutes, int percent) =>
        new() { ["name"] = "Steady", ["intervals"] = new JsonArray(new JsonObject { ["durationMinutes"] = minutes, ["percentFtp"] = percent }) };

    /// <summary>
    /// Builds an answer whose body holds the message "Easy spin." and, when step is given, a
    /// one-interval workout; Clone detaches the root element from the JsonDocument it was parsed
    /// into.
    /// </summary>
    private static AiAnswer Reply(JsonObject? step)
    {
        var reply = new JsonObject { ["message"] = "Easy spin." };
        if (step is not null)
        {
            reply["workout"] = new JsonObject { ["name"] = "Hard", ["intervals"] = new JsonArray(step) };
        }

        return new AiAnswer(null, System.Text.Json.JsonDocument.Parse(reply.ToJsonString()).RootElement.Clone(), null);
    }
}
