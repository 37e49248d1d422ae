/*
 * Shared test data built around one fixed instant. Rides, one-interval workouts, plan sessions and
 * an active plan are all placed by whole-day offsets from Now, so the home and load tests can work
 * in days ago or days ahead. Zone and RiderCalendar give those tests a fixed UTC+2 zone with
 * Monday-first weeks.
 */
using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Core.Workouts;

namespace BradaVel.Tests.Home;

/// <summary>A fixed Wednesday morning in a UTC+2 zone, and rides and plans placed around it.</summary>
internal static class Fixtures
{
    /// <summary>Wednesday 20 May 2026, 10:00 local.</summary>
    public static readonly DateTimeOffset Now = new(2026, 5, 20, 8, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// A custom zone with a fixed two-hour offset and no adjustment rules, so the local day of each
    /// fixture time does not depend on the machine's zone.
    /// </summary>
    public static readonly TimeZoneInfo Zone = TimeZoneInfo.CreateCustomTimeZone("Test+2", TimeSpan.FromHours(2), "Test+2", "Test+2");

    public static readonly TrainingCalendar RiderCalendar = new(Zone, DayOfWeek.Monday);

    /// <summary>
    /// Every ride carries FTP 250 and a 180 W average, and starts Now shifted back by whole days,
    /// so a negative daysAgo places the ride in the future.
    /// </summary>
    public static Ride Ride(int daysAgo, int minutes, double tss, ActivityType type = ActivityType.Workout) => new()
    {
        Name = $"Ride {daysAgo}",
        StartedAtMillis = Now.AddDays(-daysAgo).ToUnixTimeMilliseconds(),
        DurationSeconds = minutes * 60,
        FtpWatts = 250,
        AvgPowerWatts = 180,
        Tss = tss,
        ActivityType = type,
    };

    public static WorkoutDefinition Workout(string name, int minutes, float percentFtp) => new()
    {
        Name = name,
        Intervals = [new WorkoutIntervalDef { Name = name, DurationSeconds = minutes * 60, TargetPowerPercentFtp = percentFtp }],
    };

    public static ScheduledWorkout Session(string id, int daysFromNow, WorkoutDefinition workout, string? completedRideId = null) => new()
    {
        Id = id,
        ScheduledDateMillis = Now.AddDays(daysFromNow).ToUnixTimeMilliseconds(),
        Workout = workout,
        CompletedRideId = completedRideId,
    };

    /// <summary>
    /// The plan starts two days before Now, which is the Monday of the same week under
    /// RiderCalendar.
    /// </summary>
    public static TrainingPlan ActivePlan(params ScheduledWorkout[] sessions) => new()
    {
        Id = "plan1",
        Name = "Build",
        Weeks = 4,
        DaysPerWeek = 3,
        StartedAtMillis = Now.AddDays(-2).ToUnixTimeMilliseconds(),
        Status = PlanStatus.Active,
        Kind = PlanKind.Plan,
        ScheduledWorkouts = sessions,
    };
}
