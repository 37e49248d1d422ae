/*
 * Persists window placement as JSON in one file; Load and Save share only the path. Load returns a
 * default WindowPlacement for a missing, unreadable or malformed file, and Save swallows IO and
 * access errors, so those failures never stop the caller.
 */
using System.Text.Json;

namespace BradaVel.Presentation.Shell;

/// <summary>Per-user JSON persistence on disk.</summary>
public sealed class JsonWindowPlacementStore : IWindowPlacementStore
{
    private readonly string path;

    /// <param name="overridePath">Test/explicit path; default is %LOCALAPPDATA%\BradaVel\window.json.</param>
    public JsonWindowPlacementStore(string? overridePath = null)
    {
        // Without an override, every instance uses the same per-user file.
        path = overridePath ?? Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "BradaVel", "window.json");
    }

    public WindowPlacement Load()
    {
        try
        {
            if (!File.Exists(path))
                return new WindowPlacement();
            // A file holding the JSON literal null deserializes to null, which the ?? turns into
            // defaults.
            return JsonSerializer.Deserialize<WindowPlacement>(File.ReadAllText(path))
                   ?? new WindowPlacement();
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            // Design: missing/unreadable placement must never break startup — fall back to defaults.
            return new WindowPlacement();
        }
    }

    public void Save(WindowPlacement placement)
    {
        try
        {
            var directory = Path.GetDirectoryName(path);
            // A bare file name gives an empty directory, so creation is skipped and the file is
            // written relative to the current directory.
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllText(path, JsonSerializer.Serialize(placement));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { /* best effort */ }
    }
}
