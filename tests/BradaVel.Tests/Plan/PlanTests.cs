/*
 * Tests plan generation, saving and per-session edits for a fresh rider. PlanRig joins the
 * repositories, the AI client and FirestorePlanBuilder on one in-memory cache, and can route them
 * through a custom HTTP handler. ScriptedAi replaces the model with fixed answers, to test how
 * AiTrainingPlanService checks and places them. The tests cover the wizard's states, skipping,
 * redoing, rescheduling, linking and completing sessions, finishing and abandoning plans, a write
 * retried after a 412 conflict, and how sessions turn into display rows.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using BradaVel.Backend;
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Ai;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Plan;
using BradaVel.Tests.Support;
using Microsoft.Extensions.DependencyInjection;

namespace BradaVel.Tests.Plans;

/// <summary>The plan and coach pieces over one rider, joined as App.xaml.cs joins them.</summary>
internal sealed class PlanRig(Rider rider, HttpClient? firestoreHttp = null) : IDisposable
{
    /// <summary>
    /// Profiles, Rides and Plans build a new repository on each access, but all of them share this
    /// cache and the Firestore client.
    /// </summary>
    public readonly SqliteDocumentCache Cache = new(":memory:");
    public Rider Rider => rider;
    /// <summary>
    /// When a handler is given, a new client over it replaces the rider's own client while keeping
    /// the rider's session.
    /// </summary>
    public FirestoreRestClient Firestore { get; } = firestoreHttp is null ? rider.Firestore : new(firestoreHttp, FirebaseConfig.Default, rider.Session);
    public UserProfileRepository Profiles => new(Firestore, () => rider.Session.UserId, Cache);
    public RideRepository Rides => new(Firestore, () => rider.Session.UserId, Cache);
    public TrainingPlanRepository Plans => new(Firestore, () => rider.Session.UserId, Cache);

    /// <summary>The app's AI client, pointed at the stand-in by BRADAVEL_AI_URL.</summary>
    public IAnthropicMessaging Ai => new AnthropicHttpClient(StandInServer.Http, async c => await rider.Session.GetIdTokenAsync(c) ?? "");

    /// <summary>
    /// The builder uses the real UTC clock and the local zone, so tests check its dates through a
    /// calendar in that same zone.
    /// </summary>
    public FirestorePlanBuilder Builder(IAnthropicMessaging? ai = null) =>
        new(new AiTrainingPlanService(ai ?? Ai), Plans, Rides, Profiles, () => DateTimeOffset.UtcNow, TimeZoneInfo.Local);

    public static async Task<PlanRig> NewAsync(int ftpWatts = 250)
    {
        var rig = new PlanRig(await StandInServer.NewRiderAsync());
        // FTP is saved first because the builder and the loads scale percent targets by it. At 250
        // W, 1% = 2.5 W.
        Assert.True((await rig.Profiles.SaveSettingsAsync(new UserProfile { FtpWatts = ftpWatts })).Succeeded);
        return rig;
    }

    /// <summary>
    /// Sessions start today, one per day. Each is one 30-minute endurance interval at 70% of FTP.
    /// </summary>
    public static TrainingPlan Plan(string id, params string[] sessionIds) => new()
    {
        Id = id,
        Name = id,
        Weeks = 4,
        DaysPerWeek = 2,
        FtpAtStart = 250,
        StartedAtMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        ScheduledWorkouts = [.. sessionIds.Select((s, i) => new ScheduledWorkout
        {
            Id = s,
            ScheduledDateMillis = DateTimeOffset.UtcNow.AddDays(i).ToUnixTimeMilliseconds(),
            Workout = new WorkoutDefinition { Id = s, Name = s, Intervals = [new WorkoutIntervalDef { Name = "Endurance", DurationSeconds = 1800, TargetPowerPercentFtp = 70 }] },
        })],
    };

    public void Dispose() => Cache.Dispose();
}

/// <summary>Answers every request as the test says, so answers a model might give can be tried.</summary>
internal sealed class ScriptedAi(Func<AiTool?, AiAnswer> answer) : IAnthropicMessaging
{
    /// <summary>
    /// Counts SendAsync calls so a test can check how often the model was asked.
    /// </summary>
    public int Calls { get; private set; }

    /// <summary>
    /// Clone keeps the element valid on its own, apart from the parsed JsonDocument.
    /// </summary>
    public static ScriptedAi Json(string json) => new(_ => new AiAnswer(null, JsonDocument.Parse(json).RootElement.Clone(), null));

    public Task<AiAnswer> SendAsync(string system, IReadOnlyList<AiMessage> messages, AiTool? tool, CancellationToken cancellation = default)
    {
        Calls++;
        // Returns at once whatever the script gives for the requested tool. The system prompt and
        // messages are ignored.
        return Task.FromResult(answer(tool));
    }
}

public sealed class PlanTests
{
    [Fact]
    public async Task WizardProposesAPlanOfFtpTargetsAndSavingItAbandonsTheActivePlan()
    {
        using var rig = await PlanRig.NewAsync();
        Assert.True((await rig.Rides.SaveAsync(new Ride { Name = "Tempo", StartedAtMillis = DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeMilliseconds(), DurationSeconds = 3600, FtpWatts = 250, Tss = 60 })).Succeeded);
        // An older plan is stored first. Saving the proposal below marks it Abandoned.
        Assert.True((await rig.Plans.SaveAsync(PlanRig.Plan("old", "s1"))).Succeeded);
        var wizard = new PlanWizardViewModel(rig.Builder());
        wizard.SetWeeks(5);
        wizard.SetDaysPerWeek(3);

        await wizard.GenerateAsync();

        Assert.Equal(PlanWizardState.Proposed, wizard.State);
        var plan = wizard.Proposed!;
        // 5 weeks × 3 days = 15 sessions.
        Assert.Equal("15 sessions over 5 weeks", wizard.ProposedSummary);
        var calendar = new TrainingCalendar(TimeZoneInfo.Local, DayOfWeek.Monday);
        // Each week's sessions fall on three different local days, and the first session is no
        // earlier than today.
        Assert.All(plan.ScheduledWorkouts.GroupBy(s => s.WeekIndex), week => Assert.Equal(3, week.Select(s => calendar.DayOfEpochMillis(s.ScheduledDateMillis)).Distinct().Count()));
        Assert.True(calendar.DayOfEpochMillis(plan.ScheduledWorkouts[0].ScheduledDateMillis) >= calendar.DayOf(DateTimeOffset.UtcNow));
        // Each target is percent × 2.5 at FTP 250, rounded half away from zero: 95% gives 237.5,
        // which rounds to 238.
        Assert.All(plan.ScheduledWorkouts.SelectMany(s => s.Workout.Intervals), step =>
            Assert.Equal((int)Math.Round(step.TargetPowerPercentFtp * 2.5, MidpointRounding.AwayFromZero), step.TargetPowerWatts));

        await wizard.SaveAsync();

        Assert.Equal(PlanWizardState.Saved, wizard.State);
        var all = (await rig.Plans.LoadAllAsync(250)).Value!;
        Assert.Equal(PlanStatus.Abandoned, all.Single(p => p.Id == "old").Status);
        var stored = all.Single(p => p.Id == plan.Id);
        Assert.Equal(PlanStatus.Active, stored.Status);
        // The stored plan keeps the proposal's session ids, dates and durations.
        Assert.Equal(plan.ScheduledWorkouts.Select(s => (s.Id, s.ScheduledDateMillis, s.Workout.TotalDurationSeconds)),
            stored.ScheduledWorkouts.Select(s => (s.Id, s.ScheduledDateMillis, s.Workout.TotalDurationSeconds)));
    }

    [Fact]
    public async Task SessionsAreSkippedRedoneRescheduledCompletedAndLinkedAndPlansEnd()
    {
        using var rig = await PlanRig.NewAsync();
        var plans = rig.Plans;
        var source = new FirestorePlanDataSource(plans);
        Assert.True((await plans.SaveAsync(PlanRig.Plan("p", "a", "b", "c"))).Succeeded);
        // Nine days ahead moves session c past the others.
        var moved = DateTimeOffset.UtcNow.AddDays(9).ToUnixTimeMilliseconds();

        Assert.True(await source.MarkSkippedAsync("p", "a"));
        // Linking goes through the ride's PlanId and ScheduledWorkoutId. A ride with neither links
        // nothing and returns false.
        Assert.True(await plans.LinkRideAsync(new Ride { Id = "ride1", PlanId = "p", ScheduledWorkoutId = "b" }));
        Assert.False(await plans.LinkRideAsync(new Ride { Id = "ride2" }));
        Assert.True((await plans.RescheduleAsync("p", "c", moved)).Succeeded);
        // Loading at FTP 300 rescales the 70% targets: 70% of 300 = 210 W.
        var (plan, outcome) = await source.LoadAsync(300);

        Assert.Equal(PlanLoadOutcome.Ok, outcome);
        // The skipped session holds no ride, the linked one is still due but names its ride, and
        // the rescheduled one keeps its state.
        Assert.Equal(["skipped:", "due:ride1", "due:"], plan!.ScheduledWorkouts.Select(State));
        Assert.Equal(moved, plan.ScheduledWorkouts[2].ScheduledDateMillis);
        Assert.Equal(210, plan.ScheduledWorkouts[0].Workout.Intervals[0].TargetPowerWatts);

        // Redo clears both the skip on a and the ride link on b, which returns each to plain due.
        Assert.True(await source.RedoAsync("p", "a"));
        Assert.True(await source.RedoAsync("p", "b"));
        Assert.True((await plans.MarkCompletedAsync("p", "c", "ride3")).Succeeded);
        Assert.Equal(["due:", "due:", "due:ride3"], (await source.LoadAsync(250)).Plan!.ScheduledWorkouts.Select(State));

        Assert.True((await plans.CompleteAsync("p")).Succeeded);
        // A completed plan is no longer active, so the load succeeds with no plan.
        Assert.Equal(((TrainingPlan?)null, PlanLoadOutcome.Ok), await source.LoadAsync(250));
        Assert.True((await plans.SaveAsync(PlanRig.Plan("q", "d"))).Succeeded);
        Assert.True(await source.AbandonAsync("q"));
        // Completed and abandoned plans both remain in LoadAllAsync.
        Assert.Equal([("p", PlanStatus.Completed), ("q", PlanStatus.Abandoned)], (await plans.LoadAllAsync(250)).Value!.OrderBy(p => p.Id).Select(p => (p.Id, p.Status)));
    }

    [Fact]
    public async Task SessionEditRetriesOnTheNewerCopyWhenTheServerWroteBetweenReadAndWrite()
    {
        // The server's own document store, used to change the plan between the client's read and
        // its conditional write.
        var store = (await StandInServer.AppAsync()).Services.GetRequiredService<FirebaseStandIn.DocumentStore>();
        var between = new WriteBetween();
        // The rig's client goes through WriteBetween, so the server's copy can change just before
        // the first conditional write.
        using var rig = new PlanRig(await StandInServer.NewRiderAsync(), new HttpClient(between));
        Assert.True((await rig.Plans.SaveAsync(PlanRig.Plan("p", "a", "b"))).Succeeded);
        // The full resource name of the plan document, as the store keys it.
        var name = $"projects/{FirebaseConfig.Default.ProjectId}/databases/(default)/documents/users/{rig.Rider.Uid()}/trainingPlans/p";
        // Renames the plan on the server only. The client still holds the copy it read earlier.
        between.Before = () => store.Patch(name, new JsonObject { ["name"] = new JsonObject { ["stringValue"] = "Renamed" } }, ["name"]);

        Assert.True((await rig.Plans.MarkSkippedAsync("p", "b")).Succeeded);

        // The first conditional write fails with 412, and one retry on the re-read copy succeeds,
        // keeping both the server's rename and the skip.
        Assert.Equal(1, between.Conflicts);
        var plan = (await rig.Plans.LoadActiveAsync(250)).Value!.Value!;
        Assert.Equal("Renamed", plan.Name);
        Assert.Equal([false, true], plan.ScheduledWorkouts.Select(s => s.Skipped));
    }

    /// <summary>
    /// Only the first row fits: two sessions in one week on different weekdays within 1 to 7, with
    /// minutes above zero and 90%. The other rows repeat a weekday, use weekday 8, ask 200%, give 0
    /// minutes, give one session, or give two weeks.
    /// </summary>
    [Theory]
    [InlineData("[[[1,30,70],[3,45,90]]]", true)]
    [InlineData("[[[1,30,70],[1,45,90]]]", false)]
    [InlineData("[[[1,30,70],[8,45,90]]]", false)]
    [InlineData("[[[1,30,70],[3,45,200]]]", false)]
    [InlineData("[[[1,0,70],[3,45,90]]]", false)]
    [InlineData("[[[1,30,70]]]", false)]
    [InlineData("[[[1,30,70],[3,45,90]],[[1,30,70],[3,45,90]]]", false)]
    public async Task APlanAnswerThatDoesNotFitTheAskGivesNoPlan(string weeks, bool fits)
    {
        // Each week is a list of [ISO weekday, minutes, percent of FTP]; one week of two sessions is asked for.
        var answer = new JsonObject
        {
            ["name"] = "Base",
            ["weeks"] = new JsonArray([.. JsonSerializer.Deserialize<int[][][]>(weeks)!.Select(week => (JsonNode)new JsonObject
            {
                ["sessions"] = new JsonArray([.. week.Select(s => (JsonNode)new JsonObject
                {
                    ["dayOfWeek"] = s[0],
                    ["workout"] = new JsonObject { ["name"] = "Ride", ["intervals"] = new JsonArray(new JsonObject { ["durationMinutes"] = s[1], ["percentFtp"] = s[2] }) },
                })]),
            })]),
        };
        // From a Wednesday in UTC the plan starts the following Monday, so weekdays 1 and 3 land
        // on the next Monday and Wednesday.
        var wednesday = new DateTimeOffset(2026, 5, 20, 8, 0, 0, TimeSpan.Zero);
        var calendar = new TrainingCalendar(TimeZoneInfo.Utc, DayOfWeek.Monday);

        // 90% of the 200 W FTP gives the 180 W checked below.
        var plan = await new AiTrainingPlanService(ScriptedAi.Json(answer.ToJsonString()))
            .GeneratePlanAsync(PlanGoal.Ftp, PlanIntensity.Hard, 1, 2, 200, null, wednesday, calendar);

        Assert.Equal(fits, plan is not null);
        if (plan is not null)
        {
            Assert.Equal([new DateOnly(2026, 5, 25), new DateOnly(2026, 5, 27)], plan.ScheduledWorkouts.Select(s => calendar.DayOfEpochMillis(s.ScheduledDateMillis)));
            Assert.Equal(180, plan.ScheduledWorkouts[1].Workout.Intervals[0].TargetPowerWatts);
        }
    }

    [Fact]
    public async Task WizardFailsWhenTheAiProxyRefusesTheRiderOrTheBuildIsCancelled()
    {
        using var rig = await PlanRig.NewAsync();
        // An AI endpoint that rejects the token makes generation fail. The wizard moves to Failed
        // with nothing proposed and can generate again.
        var wizard = new PlanWizardViewModel(rig.Builder(new AnthropicHttpClient(StandInServer.Http, _ => Task.FromResult("not-a-token"))));

        await wizard.GenerateAsync();

        Assert.Equal(PlanWizardState.Failed, wizard.State);
        Assert.Null(wizard.Proposed);
        Assert.True(wizard.CanGenerate);

        var cancelled = new PlanWizardViewModel(rig.Builder());
        // A token already cancelled also ends in Failed rather than an exception out of
        // GenerateAsync.
        await cancelled.GenerateAsync(new CancellationToken(canceled: true));
        Assert.Equal((PlanWizardState.Failed, true), (cancelled.State, cancelled.CanGenerate));
    }

    [Fact]
    public async Task ResavingTheActivePlanKeepsItAndADroppedProposalSavesNothing()
    {
        using var rig = await PlanRig.NewAsync();
        var builder = rig.Builder();
        // This plan is built outside the wizard and saved twice. The second save of the same plan
        // keeps it active instead of abandoning it.
        var plan = (await builder.GenerateAsync(PlanGoal.Climbing, PlanIntensity.Easy, 4, 2))!;
        Assert.True(await builder.SaveAsync(plan));
        Assert.True(await builder.SaveAsync(plan));
        Assert.Equal(PlanStatus.Active, (await rig.Plans.LoadActiveAsync(250)).Value!.Value!.Status);

        var wizard = new PlanWizardViewModel(builder);
        await wizard.GenerateAsync();
        // Changing the weeks after a proposal drops it and returns to Choosing, so the SaveAsync
        // after it has nothing to write.
        wizard.SetWeeks(12);
        await wizard.SaveAsync();

        Assert.Equal(PlanWizardState.Choosing, wizard.State);
        Assert.Null(wizard.Proposed);
        // Only the plan saved earlier remains stored.
        Assert.Equal(plan.Id, (await rig.Plans.LoadAllAsync(250)).Value!.Single().Id);
    }

    [Fact]
    public void PlanRowsAreDueFromTheirDayTheSkipOutranksTheRideAndTheNextIsFromToday()
    {
        var now = DateTimeOffset.UtcNow;
        var plan = PlanRig.Plan("p", "missed", "today", "ridden", "skipped", "later");
        // Dates run from yesterday (i − 1) to three days ahead. Both ridden and skipped carry a
        // ride id, and skipped also carries the skip flag.
        plan.ScheduledWorkouts = [.. plan.ScheduledWorkouts.Select((s, i) => s with
        {
            ScheduledDateMillis = now.AddDays(i - 1).ToUnixTimeMilliseconds(),
            CompletedRideId = s.Id is "ridden" or "skipped" ? "ride" : null,
            Skipped = s.Id == "skipped",
        })];

        var rows = PlanRow.Of(plan, now, new TrainingCalendar(TimeZoneInfo.Local, DayOfWeek.Monday));

        // Missed sessions and today's unfinished one are Due, and the skip flag outranks the ride
        // id. IsNext goes to the first due session from today, not to the missed one.
        Assert.Equal([("missed", PlanRowState.Due, false), ("today", PlanRowState.Due, true), ("ridden", PlanRowState.Done, false),
            ("skipped", PlanRowState.Skipped, false), ("later", PlanRowState.Upcoming, false)], rows.Select(r => (r.Id, r.State, r.IsNext)));
        // 30 minutes at 70% gives IF 0.7, and 0.7² × 0.5 h × 100 = 24.5, shown as 25.
        Assert.Equal("0:30 · 25 TSS", rows[0].Summary);
    }

    /// <summary>
    /// Folds a session's skip flag and ride id into one string so whole plans compare compactly.
    /// </summary>
    private static string State(ScheduledWorkout session) => (session.Skipped ? "skipped:" : "due:") + session.CompletedRideId;

    /// <summary>Runs <see cref="Before"/> ahead of the first conditional write, as another device's edit would land, and counts the 412s.</summary>
    private sealed class WriteBetween() : DelegatingHandler(new HttpClientHandler())
    {
        public Action? Before { get; set; }

        public int Conflicts { get; private set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Only requests that carry an updateTime precondition run the hook. Before is cleared
            // after one run, so the retry goes through untouched.
            if (request.RequestUri!.Query.Contains("currentDocument.updateTime"))
            {
                Before?.Invoke();
                Before = null;
            }

            var response = await base.SendAsync(request, cancellationToken);
            // Counts 412 Precondition Failed responses, which Firestore returns when the document
            // has changed since the given update time.
            Conflicts += response.StatusCode == System.Net.HttpStatusCode.PreconditionFailed ? 1 : 0;
            return response;
        }
    }
}
