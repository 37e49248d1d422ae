using BradaVel.Core.Ble;

namespace BradaVel.Presentation.Devices;

/// <summary>
/// One header status chip: a sensor's role (named in words, never shown only as a
/// reading or a colour), a short name, and a trailing phrase for its connection state.
/// </summary>
public sealed record DeviceChip(DeviceType Role, string Label, DeviceConnectionStatus Status)
{
    /// <summary>The trailing state phrase: "Connected", "Reconnecting…" or "Not paired".</summary>
    public string Phrase => Status switch
    {
        DeviceConnectionStatus.Connected => "Connected",
        DeviceConnectionStatus.Offline => "Reconnecting…",
        _ => "Not paired",
    };

    /// <summary>The chip's whole visible text: "Name · Phrase".</summary>
    public string Text => $"{Label} · {Phrase}";

    /// <summary>
    /// What a screen reader says — the same information as the visible text,
    /// read as "Trainer, connected".
    /// </summary>
    public string Accessible => $"{Label}, {Phrase.TrimEnd('…').ToLowerInvariant()}";
}

/// <summary>
/// Builds the training header's connection chips, turning each sensor's state into
/// a word. It answers "what is wired right now" — deliberately NOT a live reading
/// like cadence or power.
/// </summary>
public static class DeviceStatusChips
{
    /// <summary>
    /// Ordered by what matters most: the trainer (nothing else matters until it's
    /// there), then cadence, then heart rate. The cadence chip's state comes from
    /// <see cref="DeviceStatus.ForCadence"/>, which also takes into account whether
    /// the trainer provides cadence itself.
    /// </summary>
    /// <param name="connected">Which roles have a live link.</param>
    /// <param name="saved">Which roles have a remembered peripheral.</param>
    /// <param name="trainerProvidesCadence">
    /// Whether the paired trainer carries its own cadence profile.
    /// </param>
    public static IReadOnlyList<DeviceChip> For(
        Func<DeviceType, bool> connected,
        Func<DeviceType, bool> saved,
        bool trainerProvidesCadence)
    {
        // Every chip is built with its role and label side by side, so a chip's role word can't
        // drift from the role it reports on.
        DeviceChip Of(DeviceType role, string label, DeviceConnectionStatus status) =>
            new(role, label, status);

        // The list always holds exactly three chips, in this order, whatever the predicates
        // return; an unsaved, unconnected role still shows, as "Not paired".
        return
        [
            Of(DeviceType.SmartTrainer, "Trainer", DeviceStatus.For(connected(DeviceType.SmartTrainer), saved(DeviceType.SmartTrainer))),
            Of(DeviceType.CyclingSpeedCadence, "Cadence", DeviceStatus.ForCadence(connected(DeviceType.CyclingSpeedCadence), trainerProvidesCadence, saved(DeviceType.CyclingSpeedCadence))),
            Of(DeviceType.HeartRate, "Heart rate", DeviceStatus.For(connected(DeviceType.HeartRate), saved(DeviceType.HeartRate))),
        ];
    }
}
