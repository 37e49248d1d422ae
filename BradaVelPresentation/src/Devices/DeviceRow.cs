using BradaVel.Core.Ble;

namespace BradaVel.Presentation.Devices;

/// <summary>
/// One scan result, shaped for the device screen's list (see also <see cref="PairedRow"/>).
/// </summary>
public sealed record DeviceRow(
    string Id,
    string Name,
    DeviceType Role,
    int Rssi,
    bool IsConnected,
    bool IsSaved)
{
    /// <summary>
    /// A role not listed here, including any added to the enum later, reads "Other" rather than
    /// failing.
    /// </summary>
    public string RoleLabel => Role switch
    {
        DeviceType.SmartTrainer => "Smart trainer",
        DeviceType.HeartRate => "Heart rate",
        DeviceType.PowerMeter => "Power meter",
        DeviceType.CyclingSpeedCadence => "Cadence",
        _ => "Other",
    };

    /// <summary>
    /// The signal word, from <see cref="ConnectedDevice"/>'s own RSSI
    /// thresholds — the same banding every screen in the app uses.
    /// </summary>
    public string SignalLabel =>
        new ConnectedDevice { Role = Role, Name = Name, Rssi = Rssi }
            .SignalLevel is { } level
                ? DeviceStatus.Label(level)
                : string.Empty;

    /// <summary>
    /// Connected wins over saved: a saved sensor with a live link reads "Connected", and a result
    /// that is neither gets an empty label.
    /// </summary>
    public string StatusLabel => IsConnected ? "Connected" : IsSaved ? "Saved" : string.Empty;

    /// <summary>The persisted role key (<c>SmartTrainer</c>, etc.).</summary>
    public string RoleWire => Role.ToString();
}
