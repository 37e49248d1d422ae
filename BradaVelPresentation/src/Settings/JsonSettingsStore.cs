/*
 * Loads and saves one AppPreferences record as indented JSON in settings.json. Nothing is cached,
 * so each Load reads the file again.
 */
using System.Text.Json;

namespace BradaVel.Presentation.Settings;

public sealed class JsonSettingsStore : ISettingsStore
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
    private readonly string path;

    public JsonSettingsStore(string? overridePath = null)
    {
        path = overridePath ?? Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BradaVel", "settings.json");
    }

    public AppPreferences Load()
    {
        try
        {
            // A missing, null or malformed file gives a default record: ShowTestRides off and an
            // empty DismissedUpdateVersion.
            return File.Exists(path)
                ? JsonSerializer.Deserialize<AppPreferences>(File.ReadAllText(path), Options) ?? new()
                : new();
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            return new();
        }
    }

    public void Save(AppPreferences preferences)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // Same temp-then-move write as JsonKeyValueStore, so a failed write keeps the last
            // good file.
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(preferences, Options));
            File.Move(temp, path, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Silent: defaults are recoverable.
        }
    }
}
