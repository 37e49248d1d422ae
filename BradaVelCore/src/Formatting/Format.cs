using System.Globalization;

namespace BradaVel.Core.Formatting;

/// <summary>The app's number and date texts, in one place so every screen agrees.</summary>
public static class Format
{
    /// <summary>"0:00", "4:05", "1:12:03": hours appear only once there is one.</summary>
    public static string Duration(int seconds)
    {
        var time = TimeSpan.FromSeconds(seconds);
        return time.TotalHours >= 1
            ? string.Create(CultureInfo.InvariantCulture, $"{(int)time.TotalHours}:{time:mm\\:ss}")
            : string.Create(CultureInfo.InvariantCulture, $"{time.Minutes}:{time:ss}");
    }

    /// <summary>"H:MM", whole minutes: 3725 s is "1:02".</summary>
    public static string HoursMinutes(int seconds) =>
        string.Create(CultureInfo.InvariantCulture, $"{seconds / 3600}:{seconds / 60 % 60:00}");

    /// <summary>"0.85".</summary>
    public static string IntensityFactor(double intensityFactor) =>
        intensityFactor.ToString("0.00", CultureInfo.InvariantCulture);

    /// <summary>
    /// "Today", "Yesterday", then the weekday up to six local calendar days back; older dates read
    /// "Mon 2 Jun". A start later today than now is still today. Without a zone the device's is used.
    /// </summary>
    public static string RelativeDate(long epochMillis, DateTimeOffset now, TimeZoneInfo? zone = null)
    {
        zone ??= TimeZoneInfo.Local;
        DateTimeOffset local = TimeZoneInfo.ConvertTime(DateTimeOffset.FromUnixTimeMilliseconds(epochMillis), zone);
        int days = DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(now, zone).DateTime).DayNumber
            - DateOnly.FromDateTime(local.DateTime).DayNumber;
        return days switch
        {
            <= 0 => "Today",
            1 => "Yesterday",
            <= 6 => local.ToString("dddd", CultureInfo.CurrentCulture),
            _ => local.ToString("ddd d MMM", CultureInfo.CurrentCulture),
        };
    }
}
