using BradaVel.Core.Ble;

namespace BradaVel.Core.Data;

/// <summary>
/// The rider's settings as stored in <c>users/{uid}</c>. The defaults are what a rider who has not
/// finished onboarding rides with.
/// </summary>
public sealed record UserProfile
{
    public int FtpWatts { get; init; } = 200;
    public int WeightKg { get; init; } = 75;
    public int MaxHr { get; init; } = 185;
    public int PowerSmoothingSeconds { get; init; } = 3;
    public int TrainerDifficultyPercent { get; init; } = 50;
    public Units Units { get; init; } = Units.Metric;
    public bool DisplayTargetsAsPercent { get; init; }

    /// <summary>True once the rider has entered FTP, weight and max heart rate themselves.</summary>
    public bool HasRiderNumbers { get; init; }

    public bool CoachIntroDismissed { get; init; }

    /// <summary>When the rider agreed to the coach's AI use; null until then. Written on its own, not with the settings.</summary>
    public long? AiConsentGrantedAtMillis { get; init; }

    public FirstDayOfTheWeek FirstDayOfTheWeek { get; init; } = FirstDayOfTheWeek.Monday;

    /// <summary>The stamp this platform's client last wrote under <c>clients.windows</c>.</summary>
    public ClientBuild? ThisClientBuild { get; init; }

    public static UserProfile FromDocument(IReadOnlyDictionary<string, object?> fields)
    {
        var defaults = new UserProfile();
        return new UserProfile
        {
            FtpWatts = FirestoreValue.Int(FirestoreValue.Get(fields, "ftpWatts")) ?? defaults.FtpWatts,
            WeightKg = FirestoreValue.Int(FirestoreValue.Get(fields, "weightKg")) ?? defaults.WeightKg,
            MaxHr = FirestoreValue.Int(FirestoreValue.Get(fields, "maxHr")) ?? defaults.MaxHr,
            PowerSmoothingSeconds = FirestoreValue.Int(FirestoreValue.Get(fields, "powerSmoothingSeconds")) ?? defaults.PowerSmoothingSeconds,
            TrainerDifficultyPercent = FirestoreValue.Int(FirestoreValue.Get(fields, "trainerDifficultyPercent")) ?? defaults.TrainerDifficultyPercent,
            Units = FirestoreValue.String(FirestoreValue.Get(fields, "units")) == "imperial" ? Units.Imperial : Units.Metric,
            DisplayTargetsAsPercent = FirestoreValue.Bool(FirestoreValue.Get(fields, "displayTargetsAsPercent")) ?? false,
            HasRiderNumbers = FirestoreValue.Bool(FirestoreValue.Get(fields, "hasRiderNumbers")) ?? false,
            CoachIntroDismissed = FirestoreValue.Bool(FirestoreValue.Get(fields, "coachIntroDismissed")) ?? false,
            AiConsentGrantedAtMillis = FirestoreValue.Int64(FirestoreValue.Get(fields, "aiConsentGrantedAtMillis")),
            FirstDayOfTheWeek = FirestoreValue.String(FirestoreValue.Get(fields, "firstDayOfTheWeek")) == "sunday"
                ? FirstDayOfTheWeek.Sunday
                : FirstDayOfTheWeek.Monday,
            ThisClientBuild = FirestoreValue.Get(fields, "clients") is IReadOnlyDictionary<string, object?> clients
                ? ClientBuild.FromDocument(FirestoreValue.Get(clients, ClientPlatform.Windows.ToWire()))
                : null,
        };
    }

    /// <summary>The settings fields the settings screens write; flags and stamps are written on their own.</summary>
    public IReadOnlyDictionary<string, object?> ToSettingsDocument() => new Dictionary<string, object?>
    {
        ["ftpWatts"] = FtpWatts,
        ["weightKg"] = WeightKg,
        ["maxHr"] = MaxHr,
        ["powerSmoothingSeconds"] = PowerSmoothingSeconds,
        ["trainerDifficultyPercent"] = TrainerDifficultyPercent,
        ["units"] = Units == Units.Imperial ? "imperial" : "metric",
        ["displayTargetsAsPercent"] = DisplayTargetsAsPercent,
        ["hasRiderNumbers"] = HasRiderNumbers,
        ["firstDayOfTheWeek"] = FirstDayOfTheWeek == FirstDayOfTheWeek.Sunday ? "sunday" : "monday",
    };

    /// <summary>The profile field that holds the paired device name of a role; null when the role has none.</summary>
    public static string? PairedNameField(DeviceType role) => role switch
    {
        DeviceType.SmartTrainer => "pairedTrainerName",
        DeviceType.HeartRate => "pairedHeartRateName",
        _ => null,
    };
}
