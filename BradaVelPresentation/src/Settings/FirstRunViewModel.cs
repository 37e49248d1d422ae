/*
 * Collects FTP, weight, max heart rate and unit choice on first run, starting from the given
 * profile's values. It checks them against fixed ranges and passes an updated copy of the profile
 * to the injected save delegate. SaveAsync is the single commit path: it rejects invalid input
 * with a message, otherwise awaits save and reports a failure through Status, while IsSaving is
 * true for the duration of the call.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using BradaVel.Core.Data;

namespace BradaVel.Presentation.Settings;

// First-run setup: FTP / weight / max HR. Validation trips on numbers that are clearly wrong.
public sealed partial class FirstRunViewModel(UserProfile profile, Func<UserProfile, Task<bool>> save) : ObservableObject
{
    public const string Title = "Tell us about you";

    public const string Explanation =
        "FTP scales AI-generated workouts. Weight powers virtual speed and distance. " +
        "Max heart rate unlocks heart-rate training zones. You can edit these anytime in Settings.";

    [ObservableProperty] private int ftpWatts = profile.FtpWatts;
    [ObservableProperty] private int weightKg = profile.WeightKg;
    [ObservableProperty] private int maxHr = profile.MaxHr;
    [ObservableProperty] private bool imperial = profile.Units == Units.Imperial;

    [ObservableProperty] private bool isSaving;
    [ObservableProperty] private string status = string.Empty;

    /// <summary>
    /// Bounds are inclusive, so 50 W, 30 kg and 230 bpm all pass.
    /// </summary>
    public bool IsValid =>
        FtpWatts is >= 50 and <= 600 &&
        WeightKg is >= 30 and <= 200 &&
        MaxHr is >= 100 and <= 230;

    /// <summary>
    /// Checks run in order and only the first failure is reported: with FTP 40 and weight 20, only
    /// the FTP message appears. It is empty exactly when IsValid is true.
    /// </summary>
    public string Problem =>
        FtpWatts is < 50 or > 600 ? "FTP is usually between 50 and 600 W." :
        WeightKg is < 30 or > 200 ? "Weight is usually between 30 and 200 kg." :
        MaxHr is < 100 or > 230 ? "Max heart rate is usually between 100 and 230 bpm." :
        string.Empty;

    // Build the profile to save from the current inputs, keeping the rest of the existing profile,
    // and marking the rider numbers as set.
    public UserProfile Result => profile with
    {
        FtpWatts = FtpWatts,
        WeightKg = WeightKg,
        MaxHr = MaxHr,
        Units = Imperial ? Units.Imperial : Units.Metric,
        HasRiderNumbers = true,
    };

    public async Task<bool> SaveAsync()
    {
        // Invalid input never reaches the save delegate.
        if (!IsValid)
        {
            Status = Problem;
            return false;
        }

        IsSaving = true;
        Status = string.Empty;
        try
        {
            // A false result from save becomes a user message, but an exception from save is not
            // caught here and reaches the caller; the finally still resets IsSaving.
            if (!await save(Result))
            {
                Status = "Could not save your numbers. You can set them in Settings.";
                return false;
            }

            return true;
        }
        finally { IsSaving = false; }
    }

    /// <summary>
    /// Formats with the invariant culture, giving for example "250 W · 70 kg · 185 bpm" regardless
    /// of the user's locale.
    /// </summary>
    public string Summary => string.Create(CultureInfo.InvariantCulture,
        $"{FtpWatts} W · {WeightKg} kg · {MaxHr} bpm");
}
