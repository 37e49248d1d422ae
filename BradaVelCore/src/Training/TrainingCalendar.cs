namespace BradaVel.Core.Training;

/// <summary>The rider's days: their time zone and the day their week starts on.</summary>
public sealed class TrainingCalendar(TimeZoneInfo timeZone, DayOfWeek firstDayOfWeek)
{
    public TimeZoneInfo TimeZone { get; } = timeZone;
    public DayOfWeek FirstDayOfWeek { get; } = firstDayOfWeek;

    /// <summary>The local day an instant falls on.</summary>
    public DateOnly DayOf(DateTimeOffset instant) => DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(instant, TimeZone).DateTime);

    public DateOnly DayOfEpochMillis(long epochMillis) => DayOf(DateTimeOffset.FromUnixTimeMilliseconds(epochMillis));

    /// <summary>The first day of the rider's week that holds <paramref name="day"/>.</summary>
    public DateOnly WeekStart(DateOnly day) => day.AddDays(-(((int)day.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
}
