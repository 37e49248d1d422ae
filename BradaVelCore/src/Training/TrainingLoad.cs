using BradaVel.Core.Data;
using BradaVel.Core.Workouts;

namespace BradaVel.Core.Training;

/// <summary>Fitness, fatigue and form today.</summary>
public sealed record TrainingLoadSnapshot(double Ctl, double Atl)
{
    /// <summary>Today's form: both numbers already hold today's rides, so the line the home screen shows adds up.</summary>
    public double Tsb => Ctl - Atl;
}

public static class TrainingLoad
{
    /// <summary>
    /// CTL and ATL at the end of today, as exponentially weighted averages of each local day's TSS
    /// from the first ride on; rides on a later day are not counted yet.
    /// </summary>
    public static TrainingLoadSnapshot Current(IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar)
    {
        var today = calendar.DayOf(now);
        var daily = rides
            .GroupBy(r => calendar.DayOfEpochMillis(r.StartedAtMillis))
            .Where(g => g.Key <= today)
            .ToDictionary(g => g.Key, g => g.Sum(RideTraining.Tss));
        var load = new TrainingLoadSnapshot(0, 0);
        if (daily.Count == 0) return load;

        for (var day = daily.Keys.Min(); day <= today; day = day.AddDays(1))
        {
            load = Step(load, daily.GetValueOrDefault(day));
        }
        return load;
    }

    /// <summary>
    /// One day on: fitness moves 1/42 of the way towards the day's TSS, fatigue 1/7 - the 42- and
    /// 7-day exponentially weighted averages.
    /// </summary>
    internal static TrainingLoadSnapshot Step(TrainingLoadSnapshot load, double tss) => new(
        load.Ctl + (tss - load.Ctl) / 42,
        load.Atl + (tss - load.Atl) / 7);
}

public static class RideTraining
{
    /// <summary>
    /// The ride's TSS: the stored one, else worked out from its normalized power and the FTP it was
    /// ridden at, else from its samples; 0 when the ride carries no power.
    /// </summary>
    public static double Tss(Ride ride) =>
        ride.Tss > 0 ? ride.Tss
        : ride.NormalizedPowerWatts > 0 ? TrainingStress.Tss(ride.DurationSeconds, ride.NormalizedPowerWatts, ride.FtpWatts)
        : LiveWorkoutEnergy.Tss(RecordedDataPoints.Parse(ride.DataPointsJson), ride.FtpWatts);
}

/// <summary>A week's rides, time and TSS (each ride's TSS rounded before summing, as the history does).</summary>
public sealed record WeekTotals(int RideCount, int TotalSeconds, int TotalTss);

public static class WeeklyStats
{
    /// <summary>The totals of the rider's week that holds <paramref name="now"/>.</summary>
    public static WeekTotals CurrentWeek(IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar)
    {
        var start = calendar.WeekStart(calendar.DayOf(now));
        var week = rides.Where(r => calendar.DayOfEpochMillis(r.StartedAtMillis) is var day && day >= start && day < start.AddDays(7)).ToList();
        return new WeekTotals(
            week.Count,
            week.Sum(r => r.DurationSeconds),
            week.Sum(r => TrainingStress.Whole(RideTraining.Tss(r))));
    }

    /// <summary>
    /// Days in a row with a ride, counted back from today; a today not yet ridden does not break
    /// the streak, it counts from yesterday.
    /// </summary>
    public static int CurrentStreakDays(IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar)
    {
        var ridden = rides.Select(r => calendar.DayOfEpochMillis(r.StartedAtMillis)).ToHashSet();
        var day = calendar.DayOf(now);
        if (!ridden.Contains(day)) day = day.AddDays(-1);
        var streak = 0;
        for (; ridden.Contains(day); day = day.AddDays(-1)) streak++;
        return streak;
    }
}

/// <summary>One day of the week chart: its time split by activity type, and its rides oldest first.</summary>
public sealed record DayTotals(
    DateOnly Date,
    int TotalSeconds,
    IReadOnlyList<(ActivityType Type, int Seconds)> DurationSegments,
    int RideCount,
    IReadOnlyList<Ride> Rides);

public static class DailyStats
{
    /// <summary>The seven days of the rider's week that holds <paramref name="anchor"/>; segments in legend order.</summary>
    public static IReadOnlyList<DayTotals> CurrentWeek(IReadOnlyList<Ride> rides, DateTimeOffset anchor, TrainingCalendar calendar)
    {
        var start = calendar.WeekStart(calendar.DayOf(anchor));
        return [.. Enumerable.Range(0, 7).Select(offset =>
        {
            var date = start.AddDays(offset);
            var onDay = rides.Where(r => calendar.DayOfEpochMillis(r.StartedAtMillis) == date).OrderBy(r => r.StartedAtMillis).ToList();
            var segments = ActivityTypes.All
                .Select(type => (Type: type, Seconds: onDay.Where(r => r.ActivityType == type).Sum(r => r.DurationSeconds)))
                .Where(s => s.Seconds > 0)
                .ToList();
            return new DayTotals(date, onDay.Sum(r => r.DurationSeconds), segments, onDay.Count, onDay);
        })];
    }
}

public static class TodaysActivity
{
    /// <summary>The latest ride started on today's local date, or null when there is none yet.</summary>
    public static Ride? TodaysCompletedRide(IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar)
    {
        var today = calendar.DayOf(now);
        return rides.Where(r => calendar.DayOfEpochMillis(r.StartedAtMillis) == today).MaxBy(r => r.StartedAtMillis);
    }
}
