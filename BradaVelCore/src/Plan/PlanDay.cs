using System.Globalization;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;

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

/// <summary>One day of the plan's current week, with the TSS planned for it (0 on a rest day).</summary>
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
    /// <summary>
    /// The event and the day after it come first; then today's session (ridden or not); a day
    /// between the plan's first and last session without one is a rest day; any other day the plan
    /// says nothing.
    /// </summary>
    public static PlanDayState State(TrainingPlan? plan, DateTimeOffset now, TrainingCalendar calendar)
    {
        if (plan == null) return new PlanDayState.None();
        var today = calendar.DayOf(now);
        if (plan.Event is { } planEvent)
        {
            var eventDay = calendar.DayOfEpochMillis(planEvent.DateMillis);
            if (today == eventDay) return new PlanDayState.EventDay(planEvent);
            if (today == eventDay.AddDays(1)) return new PlanDayState.AfterEvent();
        }

        var sessions = Sessions(plan, calendar);
        var todays = sessions.Where(s => s.Day == today).Select(s => s.Scheduled).ToList();
        if (todays.Count > 0)
        {
            return todays.FirstOrDefault(s => s.CompletedRideId == null) is { } due
                ? new PlanDayState.Session(due)
                : new PlanDayState.Completed(todays[0]);
        }
        if (sessions.Count == 0 || today < sessions[0].Day || today > sessions[^1].Day) return new PlanDayState.None();

        var previous = sessions.LastOrDefault(s => s.Day < today);
        var next = sessions.FirstOrDefault(s => s.Day > today && s.Scheduled.CompletedRideId == null);
        var why = previous?.Day == today.AddDays(-1)
            ? $"Recovery after yesterday's {previous.Scheduled.Workout.Name}: the fitness it built arrives while you rest."
            : next?.Day == today.AddDays(1)
                ? $"Fresh legs for tomorrow's {next.Scheduled.Workout.Name}."
                : "A planned day off: rest is when the training sinks in.";
        return new PlanDayState.Rest(why, next?.Scheduled);
    }

    /// <summary>The countdown to the plan's event while it is still ahead; null without one.</summary>
    public static PlanRibbon? Ribbon(TrainingPlan? plan, PlanDayState state, DateTimeOffset now, TrainingCalendar calendar)
    {
        if (plan?.Event is not { } planEvent) return null;
        var days = calendar.DayOfEpochMillis(planEvent.DateMillis).DayNumber - calendar.DayOf(now).DayNumber;
        if (days <= 0) return null;
        var countdown = days == 1 ? "tomorrow" : string.Create(CultureInfo.InvariantCulture, $"in {days} days");
        var why = state switch
        {
            PlanDayState.Rest => "resting today is part of arriving fresh",
            _ when days <= 7 => "this week is about arriving fresh",
            PlanDayState.Session or PlanDayState.Completed => "today's session builds toward it",
            _ => "every ride now counts toward it",
        };
        return new PlanRibbon(planEvent, countdown, why);
    }

    /// <summary>
    /// The days left in the rider's week after today, each with its session and that session's
    /// planned TSS; empty when today ends the week.
    /// </summary>
    public static IReadOnlyList<PlannedDay> WeekRows(TrainingPlan plan, DateTimeOffset now, TrainingCalendar calendar)
    {
        var today = calendar.DayOf(now);
        var weekEnd = calendar.WeekStart(today).AddDays(6);
        var sessions = Sessions(plan, calendar);
        return [.. Enumerable.Range(1, weekEnd.DayNumber - today.DayNumber).Select(offset =>
        {
            var date = today.AddDays(offset);
            var scheduled = sessions.FirstOrDefault(s => s.Day == date)?.Scheduled;
            return new PlannedDay(date, scheduled, scheduled == null ? 0 : WorkoutDefinitionMetrics.PlannedMetrics(scheduled.Workout).Tss);
        })];
    }

    /// <summary>Today's load carried through each row's planned TSS, as if every session is ridden as planned.</summary>
    public static IReadOnlyList<FormOutlookPoint> FormOutlook(IReadOnlyList<PlannedDay> rows, LoadState state)
    {
        var load = new TrainingLoadSnapshot(state.Ctl, state.Atl);
        var points = new List<FormOutlookPoint>();
        foreach (var row in rows)
        {
            load = TrainingLoad.Step(load, row.PlannedTss);
            points.Add(new FormOutlookPoint(row.Date, load.Tsb));
        }
        return points;
    }

    /// <summary>The sessions still on the plan (skipped ones are not), by local day.</summary>
    private static List<DatedSession> Sessions(TrainingPlan plan, TrainingCalendar calendar) =>
        [.. plan.ScheduledWorkouts
            .Where(s => !s.Skipped)
            .OrderBy(s => s.ScheduledDateMillis)
            .Select(s => new DatedSession(calendar.DayOfEpochMillis(s.ScheduledDateMillis), s))];

    private sealed record DatedSession(DateOnly Day, ScheduledWorkout Scheduled);
}
