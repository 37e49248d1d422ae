/*
 * Backs the settings screen, editing the rider profile and local app preferences. Profile setters
 * clamp the input into fixed ranges and build a new record with a with expression. They then route
 * it through UpdateProfile, which saves it as CachedProfile in the preferences, calls
 * onProfileChanged and raises a change for every property. The ShowTestRides and Theme setters
 * skip unchanged values and otherwise save the preferences at once. Every edit therefore writes
 * the settings file immediately through ISettingsStore.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using BradaVel.Core.Data;

namespace BradaVel.Presentation.Settings;

// Settings screen: profile and local app preferences edited here.
public sealed class SettingsViewModel : ObservableObject
{
    /// <summary>
    /// Setters clamp rather than reject, so setting FtpWatts to 700 stores 600 and setting WeightKg
    /// to 10 stores 30.
    /// </summary>
    public static readonly (int Min, int Max) FtpRange = (50, 600);
    public static readonly (int Min, int Max) WeightRange = (30, 200);
    public static readonly (int Min, int Max) MaxHrRange = (100, 230);
    public static readonly (int Min, int Max) SmoothingRange = (1, 30);
    public static readonly (int Min, int Max) DifficultyRange = (0, 100);

    private readonly ISettingsStore local;
    private readonly Action<UserProfile> onProfileChanged;
    private UserProfile profile;
    private AppPreferences preferences;

    public SettingsViewModel(
        UserProfile profile,
        ISettingsStore local,
        Action<UserProfile> onProfileChanged,
        string appVersion)
    {
        this.profile = profile;
        this.local = local;
        this.onProfileChanged = onProfileChanged;
        // Preferences are loaded once; every later save writes this in-memory copy back, including
        // the fields this screen never edits.
        preferences = local.Load();
        AppVersion = appVersion;
    }

    public string AppVersion { get; }

    public string PrivacyPolicyUrl => BradaVel.Core.Legal.LegalLinks.PrivacyPolicy.ToString();

    public string TermsOfUseUrl => BradaVel.Core.Legal.LegalLinks.TermsOfUse.ToString();

    public UserProfile Profile => profile;

    public int FtpWatts
    {
        get => profile.FtpWatts;
        set => UpdateProfile(p => p with { FtpWatts = Clamp(value, FtpRange) });
    }

    public int WeightKg
    {
        get => profile.WeightKg;
        set => UpdateProfile(p => p with { WeightKg = Clamp(value, WeightRange) });
    }

    public int MaxHr
    {
        get => profile.MaxHr;
        set => UpdateProfile(p => p with { MaxHr = Clamp(value, MaxHrRange) });
    }

    public int PowerSmoothingSeconds
    {
        get => profile.PowerSmoothingSeconds;
        set => UpdateProfile(p => p with { PowerSmoothingSeconds = Clamp(value, SmoothingRange) });
    }

    public int TrainerDifficultyPercent
    {
        get => profile.TrainerDifficultyPercent;
        set => UpdateProfile(p => p with { TrainerDifficultyPercent = Clamp(value, DifficultyRange) });
    }

    public bool UseImperial
    {
        get => profile.Units == Units.Imperial;
        set => UpdateProfile(p => p with { Units = value ? Units.Imperial : Units.Metric });
    }

    public bool DisplayTargetsAsPercent
    {
        get => profile.DisplayTargetsAsPercent;
        set => UpdateProfile(p => p with { DisplayTargetsAsPercent = value });
    }

    public bool ShowTestRides
    {
        get => preferences.ShowTestRides;
        set
        {
            if (preferences.ShowTestRides == value)
                return;

            preferences = preferences with { ShowTestRides = value };
            local.Save(preferences);
            // Raises only its own name because nothing else here derives from it.
            OnPropertyChanged(nameof(ShowTestRides));
        }
    }

    public ThemeMode Theme
    {
        get => preferences.Theme;
        set
        {
            if (preferences.Theme == value)
                return;

            preferences = preferences with { Theme = value };
            local.Save(preferences);
            // An empty property name tells bindings that every property may have changed.
            OnPropertyChanged(string.Empty);
        }
    }

    /// <summary>
    /// Math.Max keeps a weight of 0 in the starting profile from dividing by zero. For example, 250
    /// W at 70 kg gives 3.5714, shown as "3.57 W/kg".
    /// </summary>
    public string WattsPerKilo => string.Create(CultureInfo.InvariantCulture,
        $"{(double)FtpWatts / Math.Max(WeightKg, 1):F2} W/kg");

    public string SmoothingLabel => $"{PowerSmoothingSeconds}s";
    public string DifficultyLabel => $"{TrainerDifficultyPercent}%";

    private static int Clamp(int value, (int Min, int Max) range) => Math.Clamp(value, range.Min, range.Max);

    private void UpdateProfile(Func<UserProfile, UserProfile> change)
    {
        var updated = change(profile);
        // Record equality compares values, so setting FTP to 700 when it is already 600 clamps to
        // 600, matches, and nothing is saved or raised.
        if (updated == profile)
            return;

        profile = updated;
        // Keeps a copy of the profile in local preferences alongside the other settings.
        preferences = preferences with { CachedProfile = profile };
        local.Save(preferences);
        // The callback runs before bindings refresh, so listeners see the new profile first.
        onProfileChanged(profile);
        // All properties are raised because the labels and WattsPerKilo derive from profile
        // fields.
        OnPropertyChanged(string.Empty);
    }
}
