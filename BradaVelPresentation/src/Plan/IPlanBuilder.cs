/*
 * Generates a training plan from a goal, an intensity, a week count and days per week, while
 * saving is a separate call.
 */
using BradaVel.Core.Plan;

namespace BradaVel.Presentation.Plan;

public interface IPlanBuilder
{
    Task<TrainingPlan?> GenerateAsync(
        PlanGoal goal, PlanIntensity intensity, int weeks, int daysPerWeek,
        CancellationToken cancellation = default);

    Task<bool> SaveAsync(TrainingPlan plan, CancellationToken cancellation = default);
}
