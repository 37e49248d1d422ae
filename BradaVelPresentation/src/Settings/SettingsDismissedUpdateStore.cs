/*
 * Keeps which release's update prompt was dismissed, reading the saved preferences on each get and
 * rewriting them on each set.
 */
namespace BradaVel.Presentation.Settings;

/// <summary>The dismissed release, kept in <see cref="AppPreferences.DismissedUpdateVersion"/>.</summary>
public sealed class SettingsDismissedUpdateStore(ISettingsStore settings) : IDismissedUpdateStore
{
    public string Dismissed
    {
        get => settings.Load().DismissedUpdateVersion;
        // Reloads the preferences first so the save keeps every other setting unchanged.
        set => settings.Save(settings.Load() with { DismissedUpdateVersion = value });
    }
}
