using BradaVel.Core.Ble;

namespace BradaVel.Presentation.Devices;

/// <summary>Scans, connects and forgets devices in their roles, and feeds their notifications into the hub.</summary>
public sealed class BleCoordinator(
    IBleTransport transport,
    SensorHub hub,
    SavedDeviceStore savedDevices,
    Action<ErgEvent> ergTap,
    Action<string> log)
{
    public event Action<DeviceType, string>? Paired;
    public event Action<DeviceType>? Forgotten;

    public TrainerControl? Trainer => throw new NotImplementedException();

    public string ConnectedName(DeviceType role) => throw new NotImplementedException();

    public bool IsConnected(DeviceType role) => throw new NotImplementedException();
}
