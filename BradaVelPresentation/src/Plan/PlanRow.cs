using System.Globalization;
using BradaVel.Core.Formatting;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;

namespace BradaVel.Presentation.Plan;

/// <summary>One scheduled workout as a row on the plan. Immutable value.</summary>
public sealed record PlanRow(
    string Id,
    string When,
    string Name,
    string Summary,
    PlanRowState State,
    bool IsNext)
{
    /// <summary>Badge text shown only when the workout is past or has a mark.</summary>
    public string StateLabel => State switch
    {
        PlanRowState.Done => "Done",
        PlanRowState.Skipped => "Skipped",
        PlanRowState.Due => "Due",
        _ => string.Empty,
    };

    /// <summary>What the action button says — mark a skip, or undo an existing one.</summary>
    public string ActionLabel => State switch
    {
        PlanRowState.Skipped => "Undo",
        PlanRowState.Done => "Undo",
        _ => "Skip",
    };

    /// <summary>
    /// The plan's sessions by date, on the rider's local days. A skip outranks a ride, as the plan's
    /// days leave skipped sessions out; a session neither ridden nor skipped is due once its day
    /// has come, and the next is the first such session from today on, as the home screen's is.
    /// </summary>
    public static IReadOnlyList<PlanRow> Of(TrainingPlan plan, DateTimeOffset now, TrainingCalendar calendar)
    {
        var today = calendar.DayOf(now);
        var sessions = plan.ScheduledWorkouts.OrderBy(s => s.ScheduledDateMillis).ToList();
        var next = sessions.FirstOrDefault(s => !s.Skipped && s.CompletedRideId == null && calendar.DayOfEpochMillis(s.ScheduledDateMillis) >= today);
        return [.. sessions.Select(s =>
        {
            var day = calendar.DayOfEpochMillis(s.ScheduledDateMillis);
            var state = s.Skipped ? PlanRowState.Skipped
                : s.CompletedRideId != null ? PlanRowState.Done
                : day <= today ? PlanRowState.Due
                : PlanRowState.Upcoming;
            return new PlanRow(
                s.Id,
                day.ToString("ddd d MMM", CultureInfo.CurrentCulture),
                s.Workout.Name,
                string.Create(CultureInfo.InvariantCulture,
                    $"{Format.HoursMinutes(s.Workout.TotalDurationSeconds)} · {WorkoutDefinitionMetrics.PlannedMetrics(s.Workout).Tss} TSS"),
                state,
                ReferenceEquals(s, next));
        })];
    }
}
