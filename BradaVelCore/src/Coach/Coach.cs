using System.Globalization;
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

/// <summary>The days a week plan covers: from <see cref="FirstDay"/>, <see cref="Days"/> days long.</summary>
public sealed record RollingWeekWindow(DateOnly FirstDay, int Days);

/// <summary>A week the coach proposes, as a plan not yet saved.</summary>
public sealed record PlannedWeek(TrainingPlan Plan);

/// <summary>The proposed week, or why there is none.</summary>
public sealed record WeekPlanResult(PlannedWeek? Week, string? Error);

/// <summary>The ride to build up to: what it is, its day, and the route's elevation profile in metres.</summary>
public sealed record BigRideRequest(string Summary, long DateMillis, IReadOnlyList<double> Profile);

/// <summary>The proposed build-up to a big ride, or why there is none.</summary>
public sealed record BigRidePlanResult(PlannedWeek? Week, string? Error);

public sealed class RollingWeekCoach(RollingWeekPlanner planner)
{
    /// <summary>
    /// Plans the window, or else the rest of the rider's week (which starts on
    /// <paramref name="firstWeekdayIso"/>, 1 = Monday) from today on; days already gone are left out.
    /// </summary>
    public async Task<WeekPlanResult> PlanAsync(AthleteContext athlete, int ftp, DateTimeOffset now, TrainingCalendar calendar,
        int firstWeekdayIso, RollingWeekWindow? window, CancellationToken cancellation = default)
    {
        var today = calendar.DayOf(now);
        var left = (firstWeekdayIso % 7 - (int)today.DayOfWeek + 7) % 7;
        var (first, count) = window is { } w ? (w.FirstDay, w.Days) : (today, left == 0 ? 7 : left);
        var days = Enumerable.Range(0, Math.Max(count, 0)).Select(first.AddDays).Where(d => d >= today).ToList();
        if (days.Count == 0)
        {
            return new WeekPlanResult(null, "Those days are over; pick days from today on.");
        }

        var planned = await planner.PlanAsync(athlete, ftp, days, cancellation);
        return planned.Sessions is { } sessions
            ? new WeekPlanResult(new PlannedWeek(CoachPlans.Of($"Week from {days[0]:d MMM}", PlanKind.RollingWeek, sessions, ftp, now, calendar, null)), null)
            : new WeekPlanResult(null, planned.Error);
    }
}

public sealed class BigRideCoach(EventWeekPlanner planner)
{
    /// <summary>The build-up covers at most this many days before the ride.</summary>
    private const int MaxLeadDays = 14;

    /// <summary>True once the plan's event day is over, so the plan can be marked complete.</summary>
    public static bool HasPassed(TrainingPlan plan, DateTimeOffset now, TrainingCalendar calendar) =>
        plan.Event is { } planned && calendar.DayOfEpochMillis(planned.DateMillis) < calendar.DayOf(now);

    /// <summary>Sessions on the days from today to the eve of the ride; the ride's day is the ride.</summary>
    public async Task<BigRidePlanResult> PlanAsync(BigRideRequest request, AthleteContext athlete, int ftp, DateTimeOffset now,
        TrainingCalendar calendar, CancellationToken cancellation = default)
    {
        var today = calendar.DayOf(now);
        var eventDay = calendar.DayOfEpochMillis(request.DateMillis);
        var lead = eventDay.DayNumber - today.DayNumber;
        if (lead < 1)
        {
            return new BigRidePlanResult(null, "Pick a day after today for the big ride.");
        }

        if (lead > MaxLeadDays)
        {
            return new BigRidePlanResult(null, $"The coach plans the last {MaxLeadDays} days before a big ride; come back closer to the day.");
        }

        var days = Enumerable.Range(0, lead).Select(today.AddDays).ToList();
        var planned = await planner.PlanAsync(request.Summary, request.Profile, eventDay, athlete, ftp, days, cancellation);
        var ride = new PlanEvent { DateMillis = request.DateMillis, Summary = request.Summary, Profile = request.Profile };
        return planned.Sessions is { } sessions
            ? new BigRidePlanResult(new PlannedWeek(CoachPlans.Of($"Build-up to {request.Summary}", PlanKind.BigRide, sessions, ftp, now, calendar, ride)), null)
            : new BigRidePlanResult(null, planned.Error);
    }
}

public sealed class ActivityReviewer(IAnthropicMessaging anthropic)
{
    private const string System = """
        You are a cycling coach reviewing one ride for the rider: what went well, what to watch, and what it
        means for the next days. Three short paragraphs at most, plain text, speak to the rider.
        """;

    public async Task<ActivityReviewResult> ReviewAsync(Ride ride, ActivityAnalysis analysis, AthleteContext athlete, bool hasPlan,
        TimeZoneInfo timeZone, CancellationToken cancellation = default)
    {
        var started = TimeZoneInfo.ConvertTime(ride.StartedAt, timeZone);
        var zones = string.Join(", ", analysis.ZoneSeconds.Where(z => z.Value > 0).Select(z => $"{z.Key} {z.Value / 60} min"));
        var prompt = string.Create(CultureInfo.InvariantCulture, $"""
            Ride "{ride.Name}" on {started:dddd yyyy-MM-dd HH:mm}, {ride.DurationSeconds / 60} min{(hasPlan ? ", a session of the rider's training plan" : "")}.
            Average {ride.AvgPowerWatts} W, normalized {ride.NormalizedPowerWatts} W, max {ride.MaxPowerWatts} W, intensity factor {analysis.IntensityFactor:0.00}, TSS {analysis.Tss:0}.
            Heart rate average {ride.AvgHeartRate} bpm, max {ride.MaxHeartRate} bpm; cadence {ride.AvgCadence} rpm.
            Time in power zones: {(zones.Length > 0 ? zones : "no power samples")}.
            {athlete.PromptBlock}
            """);
        var answer = await anthropic.SendAsync(System, [new AiMessage("user", prompt)], null, cancellation);
        return answer.Text?.Trim() is { Length: > 0 } review
            ? new ActivityReviewResult(review, null)
            : new ActivityReviewResult(null, answer.Error ?? "The coach gave no review. Try again.");
    }
}

/// <summary>The coaches' proposals as plans, shaped as the plan wizard's are so that one store and one home screen serve both.</summary>
internal static class CoachPlans
{
    public static TrainingPlan Of(string name, PlanKind kind, IReadOnlyList<DaySession> sessions, int ftp, DateTimeOffset now,
        TrainingCalendar calendar, PlanEvent? ride)
    {
        var first = sessions[0].Day;
        var weeks = (sessions[^1].Day.DayNumber - first.DayNumber) / 7 + 1;
        return new TrainingPlan
        {
            Id = Guid.NewGuid().ToString("N"),
            Name = name,
            Intensity = PlanIntensity.Balanced,
            Weeks = weeks,
            DaysPerWeek = (int)Math.Ceiling(sessions.Count / (double)weeks),
            FtpAtStart = ftp,
            StartedAtMillis = now.ToUnixTimeMilliseconds(),
            Status = PlanStatus.Active,
            Kind = kind,
            Event = ride,
            ScheduledWorkouts = [.. sessions.Select(s => new ScheduledWorkout
            {
                Id = s.Workout.Id,
                WeekIndex = (s.Day.DayNumber - first.DayNumber) / 7,
                ScheduledDateMillis = Schemas.Millis(s.Day, calendar.TimeZone),
                Workout = s.Workout,
            })],
        };
    }
}
