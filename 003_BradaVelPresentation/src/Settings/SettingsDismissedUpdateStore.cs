namespace BradaVel.Presentation.Settings;

/// <summary>The dismissed release, kept in <see cref="AppPreferences.DismissedUpdateVersion"/>.</summary>
public sealed class SettingsDismissedUpdateStore(ISettingsStore settings) : IDismissedUpdateStore
{
    public string Dismissed
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }
}
