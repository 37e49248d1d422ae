using BradaVel.Core.Ble;

namespace BradaVel.Presentation.Devices;

/// <summary>
/// One <c>PAIRED</c> row: the saved peripheral for a role, with its role and
/// connection status shaped as labels.
/// </summary>
public sealed record PairedRow(DeviceType Role, string Name, DeviceConnectionStatus Status)
{
    /// <summary>
    /// Power meters and any other role fall through to "Other" here, unlike the scan list, which
    /// names power meters.
    /// </summary>
    public string RoleLabel => Role switch
    {
        DeviceType.SmartTrainer => "Smart trainer",
        DeviceType.HeartRate => "Heart rate",
        DeviceType.CyclingSpeedCadence => "Cadence",
        _ => "Other",
    };

    /// <summary>
    /// Any status other than connected or offline gives an empty label, so a caller should hide the
    /// label rather than show a blank one.
    /// </summary>
    public string StatusLabel => Status switch
    {
        DeviceConnectionStatus.Connected => "Connected",
        DeviceConnectionStatus.Offline => "Reconnecting…",
        _ => string.Empty,
    };

    /// <summary>The persisted role key (<c>SmartTrainer</c>, etc.).</summary>
    public string RoleWire => Role.ToString();
}
