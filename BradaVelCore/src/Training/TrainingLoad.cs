using BradaVel.Core.Data;

namespace BradaVel.Core.Training;

/// <summary>Fitness, fatigue and form today.</summary>
public sealed record TrainingLoadSnapshot(double Ctl, double Atl)
{
    public double Tsb => Ctl - Atl;
}

public static class TrainingLoad
{
    public static TrainingLoadSnapshot Current(IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar) => throw new NotImplementedException();
}

public static class RideTraining
{
    public static double Tss(Ride ride) => throw new NotImplementedException();
}

public sealed record WeekTotals(int RideCount, int TotalSeconds, double TotalTss);

public static class WeeklyStats
{
    public static WeekTotals CurrentWeek(IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar) => throw new NotImplementedException();

    public static int CurrentStreakDays(IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar) => throw new NotImplementedException();
}

public sealed record DayTotals(
    DateOnly Date,
    int TotalSeconds,
    IReadOnlyList<(Workouts.ActivityType Type, int Seconds)> DurationSegments,
    int RideCount,
    IReadOnlyList<Ride> Rides);

public static class DailyStats
{
    public static IReadOnlyList<DayTotals> CurrentWeek(IReadOnlyList<Ride> rides, DateTimeOffset anchor, TrainingCalendar calendar) => throw new NotImplementedException();
}

public static class TodaysActivity
{
    public static Ride? TodaysCompletedRide(IReadOnlyList<Ride> rides, DateTimeOffset now, TrainingCalendar calendar) => throw new NotImplementedException();
}
