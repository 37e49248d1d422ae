namespace BradaVel.Core.Ble;

/// <summary>The role a BLE device plays; its name is the persisted key.</summary>
public enum DeviceType
{
    SmartTrainer,
    HeartRate,
    PowerMeter,
    CyclingSpeedCadence,
}

public enum DeviceConnectionStatus
{
    NotPaired,
    Connected,
    Offline,
}

/// <summary>How strong a device's signal is, from its RSSI.</summary>
public enum SignalLevel
{
    Weak,
    Fair,
    Good,
}

/// <summary>A device as the screens show it.</summary>
public sealed record ConnectedDevice
{
    public DeviceType Role { get; init; }
    public string Name { get; init; } = string.Empty;
    public int Rssi { get; init; }

    /// <summary>Null when there is no reading (RSSI 0 or above is no real reading).</summary>
    public SignalLevel? SignalLevel => Rssi switch
    {
        >= 0 => null,
        >= -60 => Ble.SignalLevel.Good,
        >= -75 => Ble.SignalLevel.Fair,
        _ => Ble.SignalLevel.Weak,
    };
}

public static class DeviceStatus
{
    public static string Label(SignalLevel level) => level switch
    {
        SignalLevel.Good => "Good signal",
        SignalLevel.Fair => "Fair signal",
        _ => "Weak signal",
    };

    /// <summary>Connected wins; a saved device that is not connected is reconnecting.</summary>
    public static DeviceConnectionStatus For(bool connected, bool saved) =>
        connected ? DeviceConnectionStatus.Connected
        : saved ? DeviceConnectionStatus.Offline
        : DeviceConnectionStatus.NotPaired;

    /// <summary>A trainer that reports cadence counts as a connected cadence sensor.</summary>
    public static DeviceConnectionStatus ForCadence(bool connected, bool trainerProvidesCadence, bool saved) =>
        For(connected || trainerProvidesCadence, saved);
}

/// <summary>A small string store the device settings persist through.</summary>
public interface IKeyValueStore
{
    string? GetString(string key);

    void SetString(string key, string value);

    void Remove(string key);
}

/// <summary>What the trainer control reports to the diagnostics tap.</summary>
public abstract record ErgEvent
{
    public sealed record Started : ErgEvent;
    public sealed record Stopped : ErgEvent;
    public sealed record TargetSet(int Watts) : ErgEvent;

    /// <summary>The trainer's answer to a control-point request (request opcode 0 = request control; result 1 = success).</summary>
    public sealed record ControlResponse(int RequestOpcode, int ResultCode) : ErgEvent;
}
