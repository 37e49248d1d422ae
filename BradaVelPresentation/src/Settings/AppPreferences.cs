using System.Text.Json;

namespace BradaVel.Presentation.Settings;

/// <summary>
/// Deserialized by JsonSettingsStore, which falls back to new() on a missing or unreadable file, so
/// every member must tolerate its default value.
/// </summary>
public sealed record AppPreferences
{
    public ThemeMode Theme { get; init; }
    public BradaVel.Core.Data.UserProfile? CachedProfile { get; init; }
    public string DismissedUpdateVersion { get; init; } = string.Empty;

    // Show only the trainer-calibration "Test rides", hiding real workouts. Off by default.
    public bool ShowTestRides { get; init; }
}
