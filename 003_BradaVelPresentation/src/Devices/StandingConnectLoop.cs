using BradaVel.Core.Ble;

namespace BradaVel.Presentation.Devices;

/// <summary>Reconnects saved devices that are not connected, backing off while they stay away.</summary>
public sealed class StandingConnectLoop(IBleTransport transport, BleCoordinator coordinator, SavedDeviceStore savedDevices)
{
    public double NextDelaySeconds => throw new NotImplementedException();

    public Task TickAsync() => throw new NotImplementedException();
}
