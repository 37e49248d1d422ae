using BradaVel.Core.Data;
using BradaVel.Core.Workouts;
namespace BradaVel.Presentation.Home;
/// <summary>One day in the last-7-days column.</summary>
public sealed record WeekDayColumn(
    DateOnly Date,
    string Weekday,
    string DayLabel,
    int TotalSeconds,
    IReadOnlyList<(ActivityType Type, int Seconds)> Segments,
    int RideCount,
    IReadOnlyList<Ride> Rides);
