/*
 * Loads and saves the whole AppPreferences object at once, synchronously.
 */
namespace BradaVel.Presentation.Settings;

public interface ISettingsStore
{
    AppPreferences Load();
    void Save(AppPreferences preferences);
}
