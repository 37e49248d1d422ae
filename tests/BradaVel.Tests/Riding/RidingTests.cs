/*
 * Exercises the riding flow from first tick to stored ride. RideHudViewModel advances one second
 * per Tick and records samples. RideCompletionViewModel turns the finished HUD into a Ride and
 * saves it through FirestoreRideStore, and the tests read the result back from the server. Stack
 * joins the repositories over one SQLite cache and pending-write queue in a temporary directory,
 * sending through a Network the tests can take down, so offline queuing and a later flush can be
 * checked. Other tests cover skipping, pausing, the TSS, intensity and work formulas, and the
 * duration and date text the screens show.
 */
using System.Text.Json;
using BradaVel.Backend;
using BradaVel.Backend.Cache;
using BradaVel.Backend.Firestore;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Data;
using BradaVel.Core.Formatting;
using BradaVel.Core.Plan;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Debug;
using BradaVel.Presentation.Riding;
using BradaVel.Tests.Support;

namespace BradaVel.Tests.Riding;

public sealed class RidingTests : IDisposable
{
    private const int Ftp = 200;
    /// <summary>
    /// A fixed ride start in Unix milliseconds, so timestamps and the values computed from them
    /// match on every run.
    /// </summary>
    private static readonly long Start = DateTimeOffset.Parse("2026-06-14T17:00:00Z").ToUnixTimeMilliseconds();
    private readonly string dir = Directory.CreateTempSubdirectory("bradavel-riding").FullName;
    /// <summary>
    /// Every client built in Stack sends through this handler, so setting Down cuts them all at
    /// once, while ServerRides goes around it.
    /// </summary>
    private readonly Network network = new();
    private readonly SqliteDocumentCache cache;
    private readonly SqlitePendingWriteStore pending;

    public RidingTests()
    {
        cache = new SqliteDocumentCache(Path.Combine(dir, "cache.db"));
        pending = new SqlitePendingWriteStore(Path.Combine(dir, "pending-writes.db"));
    }

    /// <summary>
    /// The databases are disposed before the directory is deleted, so their files are closed first.
    /// </summary>
    public void Dispose()
    {
        cache.Dispose();
        pending.Dispose();
        Directory.Delete(dir, recursive: true);
    }

    /// <summary>The repositories and the ride store as App.xaml.cs joins them, over a network the test can cut.</summary>
    private (FirestoreRideStore Store, RideRepository Rides, UserProfileRepository Profiles, TrainingPlanRepository Plans) Stack(Rider rider)
    {
        // The repositories read UserId through a lambda on each call, so a later sign-out or
        // sign-in reaches all of them.
        var firestore = new FirestoreRestClient(new HttpClient(network), FirebaseConfig.Default, rider.Session);
        var profiles = new UserProfileRepository(firestore, () => rider.Session.UserId, cache);
        // Only the ride repository gets the pending-write store; an offline ride save is queued
        // there and FlushPendingAsync drains it.
        var rides = new RideRepository(firestore, () => rider.Session.UserId, cache, pending);
        var plans = new TrainingPlanRepository(firestore, () => rider.Session.UserId, cache);
        return (new FirestoreRideStore(rides, profiles, plans), rides, profiles, plans);
    }

    private static WorkoutDefinition Workout(params (string Name, int Seconds, float Percent)[] steps) => new()
    {
        Name = "Short threshold",
        Intervals = [.. steps.Select(s => new WorkoutIntervalDef { Name = s.Name, DurationSeconds = s.Seconds, TargetPowerPercentFtp = s.Percent })],
    };

    /// <summary>
    /// 60 s in all: 20 s at 50%, 30 s at 100% and 10 s at 40% of FTP, so with FTP 200 the targets
    /// are 100, 200 and 80 W.
    /// </summary>
    private static WorkoutDefinition Short() => Workout(("Warm-up", 20, 50), ("Effort", 30, 100), ("Cool-down", 10, 40));

    private static RideHudViewModel Hud(WorkoutDefinition workout, IRideSensors? sensors = null) =>
        new(workout, Ftp, sensors ?? new SimulatedRideSensors(1), Start);

    /// <summary>
    /// Reads through rider.Firestore and not through Stack's network, so it sees the server even
    /// while network.Down is set; a failed or empty load counts as no rides.
    /// </summary>
    private static async Task<List<Ride>> ServerRides(Rider rider) =>
        (await new RideRepository(rider.Firestore, () => rider.Session.UserId).LoadAllAsync()).Value?.Value ?? [];

    [Fact]
    public async Task AWorkoutRiddenToItsEndIsSavedOnTheServerWithItsFitFile()
    {
        var rider = await StandInServer.NewRiderAsync();
        var hud = Hud(Short());
        // Before any tick, the warm-up target is 50% of 200, which is 100 W, and all 20 s of the
        // interval remain.
        Assert.Equal(("100", "0:00", "0:20", "Interval 1 of 3", "Warm-up"), (hud.Target, hud.Time, hud.IntervalRemaining, hud.IntervalLine, hud.IntervalName));

        for (int i = 0; i < 25; i++) Assert.True(hud.Tick());
        var last = hud.Samples[^1];
        // After 25 ticks the 20 s warm-up is over and 5 of Effort's 30 s have passed, which leaves
        // 0:25; the target is now 100% of 200.
        Assert.Equal(("200", "0:25", "0:25", "Interval 2 of 3", "Effort"), (hud.Target, hud.Time, hud.IntervalRemaining, hud.IntervalLine, hud.IntervalName));
        Assert.Equal((last.PowerWatts.ToString(), last.Cadence.ToString(), last.HeartRate.ToString()), (hud.Power, hud.Cadence, hud.HeartRate));
        // Kilojoules adds up one sample of watts per second, which gives joules, then divides by
        // 1000 and rounds.
        Assert.Equal(((int)Math.Round(hud.Samples.Sum(s => s.PowerWatts) / 1000.0)).ToString(), hud.Kilojoules);

        int ticks = 25;
        while (hud.Tick()) ticks++;
        // The tick that ends the workout still records its sample but returns false: 25 + 34 true
        // ticks make 59, and the 60th tick adds the 60th sample and sets Done.
        Assert.Equal((59, WorkoutState.Done, 60), (ticks, hud.State, hud.Samples.Count));
        Assert.False(hud.Tick());

        var completion = new RideCompletionViewModel(hud, Stack(rider).Store, new FitFileExporter(dir, TimeZoneInfo.Utc), riderWeightKg: 70);
        await completion.FinishAsync();

        Assert.Equal((RideCompletionState.Saved, "Ride saved."), (completion.State, completion.Message));
        Assert.True(File.Exists(completion.ExportedPath));
        var ride = Assert.Single(await ServerRides(rider));
        Assert.Equal(("Short threshold", 60, Ftp, ActivityType.Workout), (ride.Name, ride.DurationSeconds, ride.FtpWatts, ride.ActivityType));
        // The stored DataPointsJson deserializes to exactly the samples the HUD recorded.
        Assert.Equal(hud.Samples, JsonSerializer.Deserialize<List<RecordedDataPoint>>(ride.DataPointsJson));
        // The HUD shows TSS as a whole number rounded half away from zero, and the stored value is
        // rounded the same way to compare.
        Assert.Equal(hud.Tss, Math.Round(ride.Tss, MidpointRounding.AwayFromZero).ToString());
        Assert.True(ride.PlannedTss > 0);
    }

    [Fact]
    public async Task AnAcceptedFtpTestEstimateBecomesTheProfileFtpOnTheServer()
    {
        var rider = await StandInServer.NewRiderAsync();
        var (store, _, profiles, _) = Stack(rider);
        // A ramp test of three 60 s steps at 100, 115 and 130%, with SimulatedTrainer as the
        // sensors.
        var hud = Hud(Workout(("Step 1", 60, 100), ("Step 2", 60, 115), ("Step 3", 60, 130)) with { FtpTest = FtpTestKind.Ramp }, new SimulatedTrainer());
        while (hud.Tick()) { }
        int? applied = null;
        var completion = new RideCompletionViewModel(hud, store, onFtpApplied: ftp => applied = ftp);

        await completion.FinishAsync();
        // The expected estimate is 75% of the average power over the last 60 samples, which is the
        // final step, rounded half away from zero.
        int expected = (int)Math.Round(0.75 * hud.Samples.TakeLast(60).Average(s => s.PowerWatts), MidpointRounding.AwayFromZero);
        Assert.Equal((FtpTestKind.Ramp, Ftp, expected), (completion.FtpResult!.Kind, completion.FtpResult.OldFtp, completion.FtpResult.NewFtp));

        // Accepting writes the new FTP to the profile document, passes it to the callback and
        // clears FtpResult.
        await completion.AcceptFtpAsync();

        Assert.Equal((expected, $"FTP updated to {expected} W."), (applied, completion.Message));
        Assert.Null(completion.FtpResult);
        Assert.Equal(expected, (await profiles.LoadAsync()).Value!.Value.FtpWatts);
    }

    [Fact]
    public async Task AShortStoppedRideAsksFirstAndAFreeRideHasNoEndNorTargets()
    {
        var rider = await StandInServer.NewRiderAsync();
        var hud = Hud(Short());
        for (int i = 0; i < 10; i++) hud.Tick();
        hud.Stop();
        var completion = new RideCompletionViewModel(hud, Stack(rider).Store);

        await completion.FinishAsync();
        // A ride stopped after 10 of its 60 s is not saved on finish: the completion waits for the
        // rider's choice, and nothing reaches the server until SaveAsync.
        Assert.Equal((RideCompletionState.AwaitingDecision, "Save this ride to your history?"), (completion.State, completion.Message));
        Assert.Empty(await ServerRides(rider));
        await completion.SaveAsync();
        Assert.Equal(ActivityType.Workout, Assert.Single(await ServerRides(rider)).ActivityType);

        var free = Hud(new WorkoutDefinition { Name = "Free ride" });
        // A workout with no intervals has no end: all 299 ticks return true, the target stays 0
        // and the interval clock reads 0:00.
        for (int i = 0; i < 299; i++) Assert.True(free.Tick());
        Assert.Equal(("0", "Free ride", "0:00", "4:59"), (free.Target, free.IntervalLine, free.IntervalRemaining, free.Time));
        Assert.False(free.ShouldAutoSave);
        // ShouldAutoSave turns true at the 300th second and not at the 299th.
        Assert.True(free.Tick());
        Assert.True(free.ShouldAutoSave);
        // Skipping in a free ride neither ends it nor adds a sample.
        free.SkipInterval();
        Assert.Equal((WorkoutState.Riding, 300), (free.State, free.Samples.Count));
        Assert.Equal(ActivityType.FreeRide, free.BuildRide()!.ActivityType);
        Assert.Null(free.BuildRide()!.PlannedTss);
    }

    [Fact]
    public async Task NothingRecordedIsNothingToSaveAndATestRideSavesNothing()
    {
        var rider = await StandInServer.NewRiderAsync();
        var store = Stack(rider).Store;
        var empty = Hud(Short());
        // Stopped before any tick, so there are no samples.
        empty.Stop();
        var nothing = new RideCompletionViewModel(empty, store);
        await nothing.FinishAsync();
        Assert.Equal((RideCompletionState.NothingToSave, "Nothing to save — no data was recorded."), (nothing.State, nothing.Message));

        var simulated = Hud(Short());
        while (simulated.Tick()) { }
        // isSimulated marks a test ride, which is discarded even though an exporter is given: no
        // .fit file and no server ride appear.
        var test = new RideCompletionViewModel(simulated, store, new FitFileExporter(dir), isSimulated: true);
        await test.FinishAsync();
        Assert.Equal((RideCompletionState.Discarded, null), (test.State, test.ExportedPath));
        Assert.Empty(await ServerRides(rider));
        Assert.Empty(Directory.GetFiles(dir, "*.fit"));
    }

    [Fact]
    public async Task OfflineTheRideIsQueuedAndReachesTheServerOnceBackOnline()
    {
        var rider = await StandInServer.NewRiderAsync();
        var (store, rides, _, _) = Stack(rider);
        var hud = Hud(Short());
        while (hud.Tick()) { }
        // Cuts only Stack's network; the session and ServerRides still reach the server.
        network.Down = true;
        var completion = new RideCompletionViewModel(hud, store);

        await completion.FinishAsync();

        Assert.Equal((RideCompletionState.Saved, "Saved on this PC — it will sync when you are back online."), (completion.State, completion.Message));
        Assert.Empty(await ServerRides(rider));
        network.Down = false;
        // FlushPendingAsync returns how many queued writes reached the server, here the one ride.
        Assert.Equal(1, await rides.FlushPendingAsync());
        Assert.Equal(60, Assert.Single(await ServerRides(rider)).DurationSeconds);
    }

    [Fact]
    public async Task SignedOutTheSaveFailsKeepingTheFitFileAndARetryAfterSigningInSaves()
    {
        var rider = await StandInServer.NewRiderAsync();
        var hud = Hud(Short());
        while (hud.Tick()) { }
        var completion = new RideCompletionViewModel(hud, Stack(rider).Store, new FitFileExporter(dir));
        // Signed out after the HUD and the completion are built, so only the save finds no user.
        rider.Session.SignOut();

        await completion.FinishAsync();
        Assert.Equal((RideCompletionState.Failed, "You are signed out, so this ride could not be saved. The .fit file was written."), (completion.State, completion.Message));
        Assert.True(completion.CanRetry);

        // An anonymous sign-in gives the session a user again, and SaveAsync retries the same
        // ride.
        await rider.Session.SignInAnonymouslyAsync();
        await completion.SaveAsync();
        Assert.Equal(RideCompletionState.Saved, completion.State);
        Assert.Single(await ServerRides(rider));
    }

    [Fact]
    public async Task ASaveThatThrowsFailsAndARetrySavesThoughTheFitExportThrows()
    {
        var rider = await StandInServer.NewRiderAsync();
        var hud = Hud(Short());
        while (hud.Tick()) { }
        // The first save throws and the exporter always throws, so finishing fails with no .fit
        // path; the retry goes to the real store and succeeds even though the export throws again.
        var completion = new RideCompletionViewModel(hud, new FirstSaveThrows(Stack(rider).Store), new BrokenDisk());

        await completion.FinishAsync();
        Assert.Equal((RideCompletionState.Failed, true, null), (completion.State, completion.CanRetry, completion.ExportedPath));

        await completion.SaveAsync();
        Assert.Equal(RideCompletionState.Saved, completion.State);
        Assert.Single(await ServerRides(rider));
    }

    /// <summary>An exporter whose write fails with something other than an I/O error.</summary>
    private sealed class BrokenDisk : IRideFileExporter
    {
        public string? Export(Ride ride, int riderWeightKg) => throw new InvalidOperationException("disk write error");
    }

    /// <summary>The app's ride store whose first save throws, as a full disk under its offline queue would.</summary>
    private sealed class FirstSaveThrows(IRideStore store) : IRideStore
    {
        /// <summary>
        /// Counts calls: the first call sees 0 and throws, and every later call forwards to store.
        /// </summary>
        private int saves;

        public Task<RideStoreOutcome> SaveAsync(Ride ride, CancellationToken cancellation = default) =>
            saves++ == 0 ? throw new IOException("disk full") : store.SaveAsync(ride, cancellation);

        public Task<RideStoreOutcome> SaveFtpAsync(int ftpWatts, CancellationToken cancellation = default) => store.SaveFtpAsync(ftpWatts, cancellation);
    }

    [Fact]
    public void SkippingJumpsToTheNextIntervalRecordingNothingAndSkippingTheLastEndsTheRide()
    {
        var hud = Hud(Short());
        for (int i = 0; i < 5; i++) hud.Tick();
        // Skipping at 5 s jumps the clock to the warm-up's end at 0:20 and counts the 15 seconds
        // not ridden as skipped.
        hud.SkipInterval();
        Assert.Equal(("0:20", "0:30", "Effort", "200", 15), (hud.Time, hud.IntervalRemaining, hud.IntervalName, hud.Target, hud.SkippedSeconds));
        hud.Tick();
        // Samples are numbered by ride time, so the first sample after the skip is 21, not 6.
        Assert.Equal([1, 2, 3, 4, 5, 21], hud.Samples.Select(s => s.ElapsedSeconds));
        Assert.Equal(200, hud.Samples[^1].TargetWatts);

        hud.SkipInterval();
        Assert.Equal("Cool-down", hud.IntervalName);
        // Skipping the last interval ends the ride at once, keeping the 6 samples already
        // recorded.
        hud.SkipInterval();
        Assert.Equal(WorkoutState.Done, hud.State);
        Assert.False(hud.Tick());
        Assert.Equal(6, hud.Samples.Count);
    }

    [Fact]
    public void PauseHoldsTheClockAndRecordsNothingUntilResumed()
    {
        var hud = Hud(Short());
        for (int i = 0; i < 3; i++) hud.Tick();
        hud.Pause();
        // Ticks while paused still return true, but they neither move the clock nor record.
        for (int i = 0; i < 5; i++) Assert.True(hud.Tick());
        Assert.Equal((WorkoutState.Paused, "0:03", 3), (hud.State, hud.Time, hud.Samples.Count));
        hud.Resume();
        hud.Tick();
        // Resuming continues from 3 s, so the next sample is at 4 s.
        Assert.Equal((4, "0:04"), (hud.Samples[^1].ElapsedSeconds, hud.Time));
    }

    [Fact]
    public void TssIntensityAndWorkFollowTheUsualDefinitions()
    {
        // An hour of samples, one per second, with power chosen by the second's number and the
        // other fields zero.
        RecordedDataPoint[] Trace(Func<int, int> watts) =>
            [.. Enumerable.Range(1, 3600).Select(s => new RecordedDataPoint(Start + s * 1000L, s, watts(s), 0, 0, 0))];

        var steady = RideFactory.MakeRide("Steady", Start, Ftp, Trace(_ => Ftp))!;
        // At FTP for an hour, IF is 1.0 and TSS is 100, and 200 W × 3600 s = 720,000 J, which is
        // 720 kJ.
        Assert.Equal((100.0, 1.0, 720.0, 200), (Math.Round(steady.Tss, 6), Math.Round(steady.IntensityFactor, 6), steady.Kilojoules, steady.NormalizedPowerWatts));
        var varied = RideFactory.MakeRide("Varied", Start, Ftp, Trace(s => s <= 1800 ? 300 : 100))!;
        Assert.Equal(200, varied.AvgPowerWatts);
        // Normalized power weighs the 300 W half harder than the 100 W half, so it lies above the
        // 200 W average.
        Assert.InRange(varied.NormalizedPowerWatts, 250, 256);
        // The live TSS helper and RideFactory agree once the stored TSS is rounded to a whole
        // number.
        Assert.Equal(LiveWorkoutEnergy.Tss(Trace(s => s <= 1800 ? 300 : 100), Ftp), (int)Math.Round(varied.Tss, MidpointRounding.AwayFromZero));
        Assert.Null(RideFactory.MakeRide("Empty", Start, Ftp, []));

        // The planned metrics for an hour at 100% FTP match the steady ride above.
        var planned = WorkoutDefinitionMetrics.PlannedMetrics(Workout(("Hour", 3600, 100)).WithFtp(Ftp));
        Assert.Equal((100, "1.00", 720), (planned.Tss, Format.IntensityFactor(planned.IntensityFactor), planned.Kilojoules));
    }

    [Fact]
    public void DurationsAndRelativeDatesReadAsTheScreensShowThem()
    {
        // Minutes and seconds below an hour, with hours added above it: 4323 s is 1 h 12 min 3 s.
        Assert.Equal(["0:00", "4:05", "1:12:03"], new[] { 0, 245, 4323 }.Select(Format.Duration));
        // 3725 s is 1 h 2 min 5 s, and the seconds are dropped.
        Assert.Equal("1:02", Format.HoursMinutes(3725));
        var zone = TimeZoneInfo.CreateCustomTimeZone("UTC+2", TimeSpan.FromHours(2), "UTC+2", "UTC+2");
        var now = DateTimeOffset.Parse("2026-06-14T08:00:00+02:00");
        string Back(double hours) => Format.RelativeDate(now.AddHours(-hours).ToUnixTimeMilliseconds(), now, zone);
        // Days are counted in the given zone from 08:00 local time: 8 h back is midnight today,
        // 8.5 h back is 23:30 yesterday, and 32 h back is midnight yesterday.
        Assert.Equal(("Today", "Yesterday", "Yesterday"), (Back(8), Back(8.5), Back(32)));
        // 140 h back falls at midday six days earlier and reads as that day's weekday name.
        Assert.Equal(DateTimeOffset.Parse("2026-06-08T12:00:00+02:00").ToString("dddd"), Back(6 * 24 - 4));
    }

    /// <summary>
    /// A ride from a plan session marks that session completed; the queued workout it started from is
    /// cleared once the ride is kept.
    /// </summary>
    [Fact]
    public async Task APlanRideIsLinkedToItsSessionAndClearsTheQueuedWorkout()
    {
        var rider = await StandInServer.NewRiderAsync();
        var (store, _, _, plans) = Stack(rider);
        var session = new ScheduledWorkout { Id = "s1", ScheduledDateMillis = Start, Workout = Short() };
        var plan = new TrainingPlan
        {
            Id = "p1", Name = "Base", Goal = PlanGoal.Endurance, Intensity = PlanIntensity.Balanced, Weeks = 4, DaysPerWeek = 3,
            StartedAtMillis = Start, FtpAtStart = Ftp, Status = PlanStatus.Active, ScheduledWorkouts = [session],
        };
        Assert.True((await plans.SaveAsync(plan)).Succeeded);
        var queue = new NextWorkoutRepository(rider.Firestore, () => rider.Session.UserId);
        Assert.True(await queue.QueueAsync(new NextWorkout("w1", "Short threshold", Short())));
        var hud = Hud(Short());
        while (hud.Tick()) { }

        // The plan context ties the ride to p1 and s1, and queuedWorkoutId names the queued
        // workout to clear after the save.
        await new RideCompletionViewModel(hud, store, planContext: new RidePlanContext("p1", "s1"), queuedWorkoutId: "w1", nextWorkouts: queue).FinishAsync();

        var ride = Assert.Single(await ServerRides(rider));
        Assert.Equal(("p1", "s1"), (ride.PlanId, ride.ScheduledWorkoutId));
        // The reloaded plan shows its only session completed by this ride's id.
        Assert.Equal(ride.Id, Assert.Single((await plans.LoadActiveAsync(Ftp)).Value!.Value!.ScheduledWorkouts).CompletedRideId);
        Assert.Null(await queue.LoadAsync());
    }
}
