using System.Globalization;
using System.IO;
using BradaVel.Core.Data;
using BradaVel.Core.Fit;

namespace BradaVel.Presentation.Riding;

/// <summary>
/// Writes each saved ride as a .fit file on the rider's PC. The whole format
/// lives in Core; this class is only the I/O and the file name, and the
/// time zone is injectable so tests never depend on the host's time zone.
/// </summary>
public sealed class FitFileExporter(string? overrideDirectory = null, TimeZoneInfo? timeZone = null) : IRideFileExporter
{
    /// <summary>
    /// Without an override, files go to a BradaVel folder under Documents, created on each export
    /// if missing.
    /// </summary>
    private readonly string directory = overrideDirectory ?? Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "BradaVel");

    /// <summary>Write the ride; returns the path, or null if it could not be written.</summary>
    public string? Export(Ride ride, int riderWeightKg)
    {
        try
        {
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, FileName(ride));

            // Write to a temp file then move it into place, so a read of the
            // folder never sees half a ride.
            string temp = path + ".tmp";
            // A leftover .tmp from an earlier failed write is simply overwritten here.
            File.WriteAllBytes(temp, RideFitExport.FitData(ride, riderWeightKg, timeZone));
            // overwrite: true means a second export of the same ride name and minute replaces the
            // earlier file.
            File.Move(temp, path, overwrite: true);
            return path;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or NotSupportedException)
        {
            // Only file-system failures become null; any other exception, including one from
            // building the FIT data, still propagates to the caller.
            return null;
        }
    }

    /// <summary>"2026-06-14-1700 VO2 4×4.fit" — sorts chronologically in a folder.</summary>
    private string FileName(Ride ride)
    {
        // The name uses the rider's local wall clock, so a ride started at 17:00 UTC in UTC+2 is
        // named with 1900.
        TimeZoneInfo zone = timeZone ?? TimeZoneInfo.Local;
        DateTimeOffset local = TimeZoneInfo.ConvertTime(ride.StartedAt, zone);
        // Each invalid file-name character becomes '-', so "A/B" becomes "A-B".
        string name = new([.. ride.Name.Select(character => Path.GetInvalidFileNameChars().Contains(character) ? '-' : character)]);
        // Trim affects only leading or trailing spaces; an empty ride name still yields a
        // timestamp followed by " .fit".
        return string.Create(CultureInfo.InvariantCulture, $"{local:yyyy-MM-dd-HHmm} {name}.fit").Trim();
    }
}
