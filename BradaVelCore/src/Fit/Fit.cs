using BradaVel.Core.Data;

namespace BradaVel.Core.Fit;

/// <summary>Where imported rides are written: the rider's cloud history.</summary>
public interface IRideWriting
{
    Task<string> SaveRideAsync(Ride ride);

    Task DeleteRideAsync(string id);
}

public enum ActivityImportError
{
    Unreadable,
}

/// <summary>An activity file that could not be imported, with what to tell the rider.</summary>
public sealed class ActivityImportException(ActivityImportError error, string fileName)
    : Exception($"{fileName}: {error}")
{
    public ActivityImportError Error { get; } = error;
    public string FileName { get; } = fileName;

    /// <summary>Names the file, as the rider may have picked several.</summary>
    public string RiderMessage => $"{FileName} isn't an activity file we can read.";
}

/// <summary>What an import did: saved a new ride, replaced a poorer copy of it, or found it there already.</summary>
public abstract record ActivityImportOutcome
{
    public sealed record Imported(Ride Ride) : ActivityImportOutcome;
    public sealed record Upgraded(Ride Ride) : ActivityImportOutcome;
    public sealed record AlreadyThere(Ride Ride) : ActivityImportOutcome;
}
