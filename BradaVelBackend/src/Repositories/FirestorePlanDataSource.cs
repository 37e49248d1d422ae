namespace BradaVel.Backend.Repositories;

using BradaVel.Backend.Firestore;
using BradaVel.Core.Plan;
using BradaVel.Presentation.Plan;

/// <summary>The active plan over the cloud store, behind the backend-free
/// <see cref="IPlanDataSource" />. The athlete's FTP scales the targets.</summary>
public sealed class FirestorePlanDataSource : IPlanDataSource
{
    private readonly TrainingPlanRepository plans;

    public FirestorePlanDataSource(TrainingPlanRepository plans)
        => this.plans = plans;

    /// <inheritdoc />
    public async Task<(TrainingPlan? Plan, PlanLoadOutcome Outcome)> LoadAsync(int ftpWatts, CancellationToken cancellation = default)
    {
        // Targets come back scaled to the FTP passed in, not the FTP the plan was stored with.
        var result = await this.plans.LoadActiveAsync(ftpWatts, cancellation);
        // A cached read keeps the plan but marks it OkFromCache; a failure gives no plan and a
        // mapped outcome.
        return result.Succeeded ? (result.Value!.Value, result.Value.Freshness is Freshness.Cached ? PlanLoadOutcome.OkFromCache : PlanLoadOutcome.Ok) : (null, Map(result.Outcome));
    }

    /// <inheritdoc />
    public async Task<bool> MarkSkippedAsync(string planId, string scheduledId, CancellationToken cancellation = default)
        => (await this.plans.MarkSkippedAsync(planId, scheduledId, cancellation)).Succeeded;

    /// <inheritdoc />
    public async Task<bool> RedoAsync(string planId, string scheduledId, CancellationToken cancellation = default)
        => (await this.plans.RedoAsync(planId, scheduledId, cancellation)).Succeeded;

    /// <inheritdoc />
    public async Task<bool> AbandonAsync(string planId, CancellationToken cancellation = default)
        => (await this.plans.AbandonAsync(planId, cancellation)).Succeeded;

    /// <summary>
    /// Both auth failures show as signed out; every failure not offline or auth-related shows as
    /// Error.
    /// </summary>
    private static PlanLoadOutcome Map(FirestoreOutcome outcome) => outcome switch
    {
        FirestoreOutcome.Offline => PlanLoadOutcome.Offline,
        FirestoreOutcome.Unauthenticated or FirestoreOutcome.PermissionDenied => PlanLoadOutcome.SignedOut,
        _ => PlanLoadOutcome.Error,
    };
}
