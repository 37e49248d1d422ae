namespace BradaVel.Backend.Repositories;

using BradaVel.Core.Ai;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Presentation.Plan;

/// <summary>The live plan path behind the Add-a-plan screen's <see cref="IPlanBuilder" />:
/// the athlete's context folded from the cloud rides and profile, one generate, one save.</summary>
public sealed class FirestorePlanBuilder : IPlanBuilder
{
    private readonly AiTrainingPlanService ai;
    private readonly TrainingPlanRepository plans;
    private readonly RideRepository rides;
    private readonly UserProfileRepository profiles;
    private readonly Func<DateTimeOffset> clock;
    private readonly TrainingCalendar calendar;

    public FirestorePlanBuilder(AiTrainingPlanService ai, TrainingPlanRepository plans, RideRepository rides, UserProfileRepository profiles, Func<DateTimeOffset> clock, TimeZoneInfo? timeZone = null)
    {
        this.ai = ai;
        this.plans = plans;
        this.rides = rides;
        this.profiles = profiles;
        this.clock = clock;

        // The athlete's civil timeline: week indices and scheduled dates are civil time in the
        // athlete's time zone, weeks starting on Monday.
        this.calendar = new TrainingCalendar(timeZone ?? TimeZoneInfo.Local, DayOfWeek.Monday);
    }

    /// <inheritdoc />
    public async Task<TrainingPlan?> GenerateAsync(PlanGoal goal, PlanIntensity intensity, int weeks, int daysPerWeek, CancellationToken cancellation = default)
    {
        var profile = await this.profiles.LoadAsync(cancellation);
        if (!profile.Succeeded)
        {
            return null;
        }

        var history = await this.rides.LoadAllAsync(cancellation);
        // Without readable history the plan is generated with no athlete context, rather than
        // failing.
        var context = history.Succeeded ? AthleteContext.Build(profile.Value!.Value, history.Value!.Value, this.clock(), this.calendar).PromptBlock : null;
        try
        {
            // An empty context block is passed as null, so the generator treats it as no context
            // at all.
            return await this.ai.GeneratePlanAsync(goal, intensity, weeks, daysPerWeek, profile.Value!.Value.FtpWatts, string.IsNullOrEmpty(context) ? null : context, this.clock(), this.calendar, cancellation);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            return null;
        }
    }

    /// <inheritdoc />
    public async Task<bool> SaveAsync(TrainingPlan plan, CancellationToken cancellation = default)
    {
        var existing = await this.plans.LoadActiveAsync(plan.FtpAtStart, cancellation);
        // The plan being saved is not abandoned when it is already the active one, so re-saving an
        // active plan keeps it live.
        if (existing.Succeeded && existing.Value!.Value is { } active && active.Id != plan.Id)
        {
            // The abandon result is ignored, so the save below goes ahead even when abandoning
            // fails.
            await this.plans.AbandonAsync(active.Id, cancellation); // one active plan
        }

        return (await this.plans.SaveAsync(plan, cancellation)).Succeeded;
    }
}
