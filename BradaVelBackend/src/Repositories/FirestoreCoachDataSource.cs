namespace BradaVel.Backend.Repositories;

using BradaVel.Backend.Firestore;
using BradaVel.Core.Activity;
using BradaVel.Core.Ai;
using BradaVel.Core.Coach;
using BradaVel.Core.Data;
using BradaVel.Core.Fit;
using BradaVel.Core.Training;
using BradaVel.Presentation.Coach;
using BradaVel.Presentation.NextWorkouts;

/// <summary>The athlete's context, the coaches and the chat over the cloud store, behind the Coach
/// page's <see cref="ICoachDataSource" />, so the page stays backend-free and every plan, review and
/// week runs against this signed-in athlete's cloud history. The week and big-ride coaches and the
/// activity reviewer share one Anthropic client; the chat panel runs on the
/// <see cref="AiWorkoutChatService" />.</summary>
public sealed class FirestoreCoachDataSource : ICoachDataSource
{
    private readonly UserProfileRepository profiles;
    private readonly RideRepository rides;
    private readonly SavedWorkoutRepository saved;
    private readonly TrainingPlanRepository plans;
    private readonly INextWorkoutStore nextWorkouts;
    private readonly AiWorkoutChatService chat;
    private readonly Func<DateTimeOffset> clock;
    private readonly TrainingCalendar calendar;
    private readonly RollingWeekCoach weekCoach;
    private readonly BigRideCoach bigRideCoach;
    private readonly ActivityReviewer reviewer;

    public FirestoreCoachDataSource(
        UserProfileRepository profiles,
        RideRepository rides,
        SavedWorkoutRepository saved,
        TrainingPlanRepository plans,
        INextWorkoutStore nextWorkouts,
        IAnthropicMessaging anthropic,
        AiWorkoutChatService chat,
        Func<DateTimeOffset> clock,
        TimeZoneInfo? timeZone = null)
    {
        this.profiles = profiles;
        this.rides = rides;
        this.saved = saved;
        this.plans = plans;
        this.nextWorkouts = nextWorkouts;
        this.chat = chat;
        this.clock = clock;
        // Weeks start on Monday in the athlete's zone, falling back to the machine's local zone,
        // so week indices and dates match the plan builder's calendar.
        this.calendar = new TrainingCalendar(timeZone ?? TimeZoneInfo.Local, DayOfWeek.Monday);
        // The week coach, big-ride coach and reviewer are built over the one Anthropic client
        // passed in, so a swapped client reaches all three.
        this.weekCoach = new RollingWeekCoach(new RollingWeekPlanner(anthropic));
        this.bigRideCoach = new BigRideCoach(new EventWeekPlanner(anthropic));
        this.reviewer = new ActivityReviewer(anthropic);
        // Built over the same ride repository the coaches read, so an imported or merged ride
        // shows up in the next LoadAsync.
        this.RideWriter = new RepositoryRideWriter(this.rides);
    }

    /// <summary>The cloud ride sink for the merge and import pages — outside the coaches, but
    /// the same per-athlete history every coach reads.</summary>
    public IRideWriting RideWriter { get; }

    /// <inheritdoc />
    public async Task<CoachContext?> LoadAsync(CancellationToken cancellation = default)
    {
        // A failed profile or ride read gives null rather than a partial context, so no coach runs
        // without the FTP and history it needs.
        var profile = await this.profiles.LoadAsync(cancellation);
        if (!profile.Succeeded)
        {
            return null;
        }

        var history = await this.rides.LoadAllAsync(cancellation);
        if (!history.Succeeded)
        {
            return null;
        }

        // The clock is read once so the load, the TSB and the athlete context all see the same
        // instant.
        var now = this.clock();
        var allRides = history.Value!.Value;
        var load = TrainingLoad.Current(allRides, now, this.calendar);
        // Plans are loaded against the profile's FTP, so the active plan's targets come back
        // scaled to the athlete's current FTP.
        var active = await this.plans.LoadActiveAsync(profile.Value!.Value.FtpWatts, cancellation);

        var context = AthleteContext.Build(profile.Value.Value, allRides, now, this.calendar);

        // An unreadable plan history falls through to no active plan.
        return new CoachContext(profile.Value.Value, context, load.Tsb, allRides.Count > 0, active.Succeeded ? active.Value!.Value : null, allRides);
    }

    /// <inheritdoc />
    public async Task<bool> GrantConsentAsync(CancellationToken cancellation = default)
        => (await this.profiles.GrantAiConsentAsync(this.clock().ToUnixTimeMilliseconds(), cancellation)).Succeeded;

    /// <inheritdoc />
    public IAiChatSession StartSession(CoachContext context)
        => new AiChatSessionAdapter(this.chat.StartSession(context.Profile.FtpWatts, context.Tsb, context.HasHistory, context.Athlete));

    /// <inheritdoc />
    public async Task<bool> SaveWorkoutAsync(Core.Workouts.WorkoutDefinition workout, CancellationToken cancellation = default)
        => (await this.saved.SaveAsync(workout, this.clock().ToUnixTimeMilliseconds(), cancellation)).Succeeded;

    /// <inheritdoc />
    public Task<WeekPlanResult> PlanWeekAsync(AthleteContext athlete, int ftp, int firstWeekdayIso, RollingWeekWindow? window = null, CancellationToken cancellation = default)
        => this.weekCoach.PlanAsync(athlete, ftp, this.clock(), this.calendar, firstWeekdayIso, window, cancellation);

    /// <inheritdoc />
    public Task<BigRidePlanResult> PlanBigRideAsync(BigRideRequest request, AthleteContext athlete, int ftp, CancellationToken cancellation = default)
        => this.bigRideCoach.PlanAsync(request, athlete, ftp, this.clock(), this.calendar, cancellation);

    /// <inheritdoc />
    public Task<ActivityReviewResult> ReviewAsync(Ride ride, ActivityAnalysis analysis, AthleteContext athlete, bool hasPlan, CancellationToken cancellation = default)
        => this.reviewer.ReviewAsync(ride, analysis, athlete, hasPlan, this.calendar.TimeZone, cancellation);

    /// <inheritdoc />
    public async Task<bool> AcceptWeekAsync(PlannedWeek week, CancellationToken cancellation = default)
    {
        // Any active plan is abandoned before the new one is saved, keeping at most one active
        // plan. The abandon result is not checked, and a failed save after it leaves no active
        // plan.
        var active = await this.plans.LoadActiveAsync(week.Plan.FtpAtStart, cancellation);
        if (active.Succeeded && active.Value!.Value is { } existing)
        {
            await this.plans.AbandonAsync(existing.Id, cancellation);
        }

        // False here leaves the next-workout queue untouched, so the forming week survives a
        // failed save.
        var saved = await this.plans.SaveAsync(week.Plan, cancellation);
        if (!saved.Succeeded)
        {
            return false;
        }

        // The queue was the forming week; the plan is stored now, so the queue is cleared.
        await this.nextWorkouts.ClearAsync(cancellation);
        return true;
    }
}
