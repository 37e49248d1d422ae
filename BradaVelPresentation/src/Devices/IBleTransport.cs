/*
 * Declares a BLE transport that reports radio state and raises a change event for it. It also
 * raises Discovered with each BleAdvertisement, starts and stops scanning, and connects by device
 * id to return an IBleConnection.
 */
namespace BradaVel.Presentation.Devices;

public interface IBleTransport
{
    BleRadio Radio { get; }
    /// <summary>The radio was switched on or off.</summary>
    event EventHandler? RadioStateChanged;
    event EventHandler<BleAdvertisement>? Discovered;
    Task StartScanAsync(CancellationToken cancellation = default);
    Task StopScanAsync();
    Task<IBleConnection> ConnectAsync(string deviceId, CancellationToken cancellation = default);
}
