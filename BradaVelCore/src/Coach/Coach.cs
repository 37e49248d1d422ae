using BradaVel.Core.Activity;
using BradaVel.Core.Ai;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;

namespace BradaVel.Core.Coach;

/// <summary>The coach is a Pro feature.</summary>
public static class CoachAccess
{
    public static bool CanOpen(bool isPro) => isPro;
}

public sealed record RollingWeekWindow(DateOnly FirstDay, int Days);

/// <summary>A week the coach proposes, as a plan not yet saved.</summary>
public sealed record PlannedWeek(TrainingPlan Plan);

public sealed record WeekPlanResult(PlannedWeek? Week, string? Error);

public sealed record BigRideRequest(string Summary, long DateMillis, IReadOnlyList<double> Profile);

public sealed record BigRidePlanResult(PlannedWeek? Week, string? Error);

public sealed class RollingWeekCoach(RollingWeekPlanner planner)
{
    public Task<WeekPlanResult> PlanAsync(AthleteContext athlete, int ftp, DateTimeOffset now, TrainingCalendar calendar,
        int firstWeekdayIso, RollingWeekWindow? window, CancellationToken cancellation = default) => throw new NotImplementedException();
}

public sealed class BigRideCoach(EventWeekPlanner planner)
{
    /// <summary>True once the plan's event day is over, so the plan can be marked complete.</summary>
    public static bool HasPassed(TrainingPlan plan, DateTimeOffset now, TrainingCalendar calendar) => throw new NotImplementedException();

    public Task<BigRidePlanResult> PlanAsync(BigRideRequest request, AthleteContext athlete, int ftp, DateTimeOffset now,
        TrainingCalendar calendar, CancellationToken cancellation = default) => throw new NotImplementedException();
}

public sealed class ActivityReviewer(IAnthropicMessaging anthropic)
{
    public Task<ActivityReviewResult> ReviewAsync(Ride ride, ActivityAnalysis analysis, AthleteContext athlete, bool hasPlan,
        TimeZoneInfo timeZone, CancellationToken cancellation = default) => throw new NotImplementedException();
}
