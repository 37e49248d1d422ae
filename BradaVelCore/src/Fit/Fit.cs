using BradaVel.Core.Data;

namespace BradaVel.Core.Fit;

/// <summary>Where imported rides are written: the rider's cloud history.</summary>
public interface IRideWriting
{
    Task<string> SaveRideAsync(Ride ride);

    Task DeleteRideAsync(string id);
}

/// <summary>A ride as a FIT activity file.</summary>
public static class RideFitExport
{
    public static byte[] FitData(Ride ride, int riderWeightKg, TimeZoneInfo? timeZone) => throw new NotImplementedException();
}

public enum ActivityImportError
{
    Unreadable,
}

public sealed class ActivityImportException(ActivityImportError error, string fileName)
    : Exception($"{fileName}: {error}")
{
    public ActivityImportError Error { get; } = error;
    public string FileName { get; } = fileName;
    public string RiderMessage => throw new NotImplementedException();
}

public abstract record ActivityImportOutcome
{
    public sealed record Imported(Ride Ride) : ActivityImportOutcome;
    public sealed record Upgraded(Ride Ride) : ActivityImportOutcome;
    public sealed record AlreadyThere(Ride Ride) : ActivityImportOutcome;
}

public static class ActivityImporter
{
    public static Task<ActivityImportOutcome> ImportFileAsync(byte[] data, string fileName, UserProfile? profile,
        IReadOnlyList<Ride> existing, IRideWriting writer) => throw new NotImplementedException();
}
