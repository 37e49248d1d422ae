using BradaVel.Core.Ble;

namespace BradaVel.Presentation.Devices;

/// <summary>Reconnects saved devices that are not connected, backing off while they stay away.</summary>
public sealed class StandingConnectLoop(IBleTransport transport, BleCoordinator coordinator, SavedDeviceStore savedDevices)
{
    /// <summary>A dropped device is looked for again this soon; each tick it stays away doubles the wait.</summary>
    private const double FirstDelaySeconds = 2;

    /// <summary>A device left switched off for the evening is still found within a minute of coming back.</summary>
    private const double LongestDelaySeconds = 60;

    private int ticksAway;

    public double NextDelaySeconds => Math.Min(FirstDelaySeconds * Math.Pow(2, ticksAway), LongestDelaySeconds);

    public async Task TickAsync()
    {
        var missing = Enum.GetValues<DeviceType>()
            .Select(role => (Role: role, Device: savedDevices.Get(role)))
            .Where(saved => saved.Device is not null && !coordinator.IsConnected(saved.Role))
            .ToList();
        // A radio that is off or absent connects nothing, so it is not asked to; otherwise every
        // role is tried, so a trainer left switched off does not keep the strap away.
        var radioOn = transport.Radio is not (BleRadio.Off or BleRadio.Absent);
        var allBack = radioOn;
        foreach (var (role, device) in missing)
        {
            if (!radioOn) break;
            allBack &= await coordinator.ConnectAsync(role, device!.Id);
        }
        ticksAway = allBack ? 0 : ticksAway + 1;
    }
}
