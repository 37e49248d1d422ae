/*
 * Keeps a string-to-string map persisted as indented JSON in devices.json under local application
 * data. The file is read once at construction and the whole map is rewritten on every change.
 * Reads come from memory, so edits made to the file by others afterwards are not seen.
 */
using System.Text.Json;
using BradaVel.Core.Ble;

namespace BradaVel.Presentation.Settings;

public sealed class JsonKeyValueStore : IKeyValueStore
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
    private readonly string path;
    private readonly Dictionary<string, string> values;

    public JsonKeyValueStore(string? overridePath = null)
    {
        path = overridePath ?? Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BradaVel", "devices.json");
        // Needs path assigned first, which is why it runs last in the constructor.
        values = Load();
    }

    public string? GetString(string key) => values.GetValueOrDefault(key);

    public void SetString(string key, string value)
    {
        values[key] = value;
        Save();
    }

    public void Remove(string key)
    {
        // Removing an absent key writes nothing.
        if (values.Remove(key))
            Save();
    }

    private Dictionary<string, string> Load()
    {
        try
        {
            // A missing file or a JSON null both yield an empty map.
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new()
                : new();
        }
        catch (Exception ex) when (ex is IOException or JsonException or UnauthorizedAccessException)
        {
            // An unreadable or malformed file also starts empty, and the next Save replaces it.
            return new();
        }
    }

    private void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // Writes to a .tmp sibling and then moves it over the target, so a failed write leaves
            // the previous file intact. Failures are swallowed, leaving the change in memory only.
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(values, Options));
            File.Move(temp, path, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
        }
    }
}
