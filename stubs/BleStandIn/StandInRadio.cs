// Stands in for the machine's Bluetooth LE radio (on Windows, the app's WinRtBleTransport over
// WinRT): scanning hears the advertisements of the stand-in peripherals in range, and connecting
// opens a GATT link to one of them.
using BradaVel.Presentation.Devices;

namespace BleStandIn;

public sealed class StandInRadio : IBleTransport
{
    private readonly List<StandInDevice> devices = [];
    private BleRadio radio = BleRadio.On;
    private bool scanning;

    public event EventHandler? RadioStateChanged;
    public event EventHandler<BleAdvertisement>? Discovered;

    /// <summary>Switching the radio off drops every live link, as the real radio does.</summary>
    public BleRadio Radio
    {
        get => radio;
        set
        {
            radio = value;
            if (value != BleRadio.On) devices.ForEach(device => device.DropLinks());
            RadioStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Puts a peripheral within reach of this radio.</summary>
    public T Add<T>(T device) where T : StandInDevice
    {
        device.Radio = this;
        devices.Add(device);
        return device;
    }

    public Task StartScanAsync(CancellationToken cancellation = default)
    {
        if (radio != BleRadio.On) throw new InvalidOperationException($"The radio is {radio}.");
        scanning = true;
        devices.ForEach(Advertise);
        return Task.CompletedTask;
    }

    public Task StopScanAsync()
    {
        scanning = false;
        return Task.CompletedTask;
    }

    /// <summary>Fails like the platform does when the peripheral does not answer: it is out of range or the radio is off.</summary>
    public Task<IBleConnection> ConnectAsync(string deviceId, CancellationToken cancellation = default)
    {
        var device = devices.FirstOrDefault(d => d.Id == deviceId && d.InRange);
        if (radio != BleRadio.On || device is null) throw new InvalidOperationException($"{deviceId} is unreachable.");
        return Task.FromResult<IBleConnection>(device.Open());
    }

    /// <summary>Heard only while scanning with the radio on and the peripheral in range.</summary>
    internal void Advertise(StandInDevice device)
    {
        if (scanning && radio == BleRadio.On && device.InRange) Discovered?.Invoke(this, device.Advertisement());
    }
}
