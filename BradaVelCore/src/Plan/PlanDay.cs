using BradaVel.Core.Training;

namespace BradaVel.Core.Plan;

/// <summary>What the active plan says about one day.</summary>
public abstract record PlanDayState
{
    /// <summary>No plan, or the plan says nothing about the day.</summary>
    public sealed record None : PlanDayState;

    /// <summary>A session is due today.</summary>
    public sealed record Session(ScheduledWorkout Scheduled) : PlanDayState;

    /// <summary>Today's session is ridden.</summary>
    public sealed record Completed(ScheduledWorkout Scheduled) : PlanDayState;

    /// <summary>A rest day: why, and the next session.</summary>
    public sealed record Rest(string Why, ScheduledWorkout? Next) : PlanDayState;

    /// <summary>The plan's event is today.</summary>
    public sealed record EventDay(PlanEvent Event) : PlanDayState;

    /// <summary>The day after the event, only.</summary>
    public sealed record AfterEvent : PlanDayState;
}

/// <summary>The countdown ribbon to a plan's event.</summary>
public sealed record PlanRibbon(PlanEvent Event, string Countdown, string Why);

/// <summary>One day of the plan's current week, with the TSS planned for it.</summary>
public sealed record PlannedDay(DateOnly Date, ScheduledWorkout? Scheduled, double PlannedTss);

/// <summary>Projected form on one day.</summary>
public readonly record struct FormOutlookPoint(DateOnly Date, double Form);

/// <summary>Fitness (CTL) and fatigue (ATL) on a day; form is their difference.</summary>
public sealed record LoadState(double Ctl, double Atl)
{
    public double Form => Ctl - Atl;
}

public static class PlanDay
{
    public static PlanDayState State(TrainingPlan? plan, DateTimeOffset now, TrainingCalendar calendar) => throw new NotImplementedException();

    public static PlanRibbon? Ribbon(TrainingPlan? plan, PlanDayState state, DateTimeOffset now, TrainingCalendar calendar) => throw new NotImplementedException();

    public static IReadOnlyList<PlannedDay> WeekRows(TrainingPlan plan, DateTimeOffset now, TrainingCalendar calendar) => throw new NotImplementedException();

    public static IReadOnlyList<FormOutlookPoint> FormOutlook(IReadOnlyList<PlannedDay> rows, LoadState state) => throw new NotImplementedException();
}
