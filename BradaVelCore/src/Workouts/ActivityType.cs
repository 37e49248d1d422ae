/*
 * Names the kinds of ride and maps each to a display label and a camel-case wire name. All sets
 * the week chart's legend order and is also the list FromWire searches, so a new kind must be
 * added to the enum, All, Label and ToWire together, or it reads back as Workout.
 */
namespace BradaVel.Core.Workouts;

/// <summary>What kind of ride an activity was, for labels and the week chart's segments.</summary>
public enum ActivityType
{
    Workout,
    FreeRide,
    Course,
    FtpTest,
    Outdoor,
}

public static class ActivityTypes
{
    /// <summary>Legend order of the week chart.</summary>
    public static IReadOnlyList<ActivityType> All { get; } =
        [ActivityType.Workout, ActivityType.FreeRide, ActivityType.Course, ActivityType.FtpTest, ActivityType.Outdoor];

    public static string Label(this ActivityType type) => type switch
    {
        ActivityType.FreeRide => "Free ride",
        ActivityType.Course => "Course",
        ActivityType.FtpTest => "FTP test",
        ActivityType.Outdoor => "Outdoor ride",
        _ => "Workout",
    };

    public static string ToWire(this ActivityType type) => type switch
    {
        ActivityType.FreeRide => "freeRide",
        ActivityType.Course => "course",
        ActivityType.FtpTest => "ftpTest",
        ActivityType.Outdoor => "outdoor",
        _ => "workout",
    };

    /// <summary>
    /// A null or unknown wire name, such as a missing field, matches no entry and reads as Workout.
    /// </summary>
    public static ActivityType FromWire(string? wire) =>
        All.FirstOrDefault(t => t.ToWire() == wire, ActivityType.Workout);
}
