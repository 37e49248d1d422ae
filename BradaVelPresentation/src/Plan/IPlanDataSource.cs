/*
 * Loads a training plan for an FTP in watts, paired with an outcome. It then changes the plan by
 * skipping or redoing one scheduled workout, or by abandoning the whole plan, with each call
 * taking ids and reporting success as a bool.
 */
using System.Threading.Tasks;
using BradaVel.Core.Plan;

namespace BradaVel.Presentation.Plan;

public interface IPlanDataSource
{
    Task<(TrainingPlan? Plan, PlanLoadOutcome Outcome)> LoadAsync(
        int ftpWatts, CancellationToken cancellation = default);
    /// <summary>
    /// The scheduledId picks a workout within the plan named by planId.
    /// </summary>
    Task<bool> MarkSkippedAsync(
        string planId, string scheduledId, CancellationToken cancellation = default);
    Task<bool> RedoAsync(
        string planId, string scheduledId, CancellationToken cancellation = default);
    Task<bool> AbandonAsync(
        string planId, CancellationToken cancellation = default);
}
