namespace BradaVel.Core.Formatting;

/// <summary>The app's number and date texts, in one place so every screen agrees.</summary>
public static class Format
{
    public static string Duration(int seconds) => throw new NotImplementedException();

    public static string HoursMinutes(int seconds) => throw new NotImplementedException();

    public static string IntensityFactor(double intensityFactor) => throw new NotImplementedException();

    public static string RelativeDate(long epochMillis, DateTimeOffset now, TimeZoneInfo? zone = null) => throw new NotImplementedException();
}
