/*
 * Adapts the Windows Bluetooth LE stack to IBleTransport. An active advertisement watcher raises
 * Discovered for every advertisement it receives between StartScanAsync and StopScanAsync. A task
 * started by the constructor queries the adapter's radio and mirrors its state into Radio, raising
 * RadioStateChanged only when the value changes. ConnectAsync parses a hex address back into a
 * device and wraps it in a Connection, which looks services and characteristics up by UUID on
 * first use and keeps them for later subscribes and writes until the connection is disposed.
 */
namespace BradaVel.App.Services;

using System.Runtime.InteropServices.WindowsRuntime;
using BradaVel.Presentation.Devices;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Devices.Radios;
using WinRadio = Windows.Devices.Radios.Radio;

/// <summary>
/// The BLE radio through Windows.Devices.Bluetooth. Devices are named by their Bluetooth address
/// (12 hex digits), services and characteristics by their full UUID ("00001826-0000-1000-8000-00805f9b34fb").
/// </summary>
public sealed class WinRtBleTransport : IBleTransport
{
    /// <summary>
    /// Active scanning also requests scan responses, so data a device sends only there, such as its
    /// local name, can still reach OnReceived.
    /// </summary>
    private readonly BluetoothLEAdvertisementWatcher watcher = new() { ScanningMode = BluetoothLEScanningMode.Active };

    /// <summary>Held so its StateChanged subscription lives as long as the transport.</summary>
    private WinRadio? radio;

    public WinRtBleTransport()
    {
        watcher.Received += OnReceived;
        // Not awaited, so the constructor returns at once and Radio reads Unknown until the
        // adapter answers; an exception in this task is not observed here.
        _ = WatchRadioAsync();
    }

    public BleRadio Radio { get; private set; } = BleRadio.Unknown;

    public event EventHandler? RadioStateChanged;

    public event EventHandler<BleAdvertisement>? Discovered;

    public Task StartScanAsync(CancellationToken cancellation = default)
    {
        // Only a token that is already cancelled stops the start; cancelling later does not stop
        // the watcher, only StopScanAsync does.
        cancellation.ThrowIfCancellationRequested();
        watcher.Start();
        return Task.CompletedTask;
    }

    public Task StopScanAsync()
    {
        watcher.Stop();
        return Task.CompletedTask;
    }

    /// <summary>
    /// deviceId is the form OnReceived produces; Convert.ToUInt64 with base 16 turns "0000001A2B3C"
    /// back into 0x1A2B3C, and a string that is not hex throws FormatException before any Bluetooth
    /// call.
    /// </summary>
    public async Task<IBleConnection> ConnectAsync(string deviceId, CancellationToken cancellation = default)
    {
        // Windows opens the GATT link on the first request, so this only finds the device.
        var device = await BluetoothLEDevice.FromBluetoothAddressAsync(Convert.ToUInt64(deviceId, 16)).AsTask(cancellation)
            ?? throw new InvalidOperationException($"No Bluetooth LE device at {deviceId}.");
        return new Connection(device, deviceId);
    }

    private async Task WatchRadioAsync()
    {
        // No default adapter (null) and an adapter without LE support are both reported as Absent,
        // and no radio is watched.
        var adapter = await BluetoothAdapter.GetDefaultAsync();
        if (adapter is null || !adapter.IsLowEnergySupported)
        {
            SetRadio(BleRadio.Absent);
            return;
        }

        radio = await adapter.GetRadioAsync();
        // Subscribed before the first read below, so a change landing between the two is not lost;
        // SetRadio then runs on the thread that raises StateChanged.
        radio.StateChanged += (changed, _) => SetRadio(Map(changed.State));
        SetRadio(Map(radio.State));
    }

    /// <summary>
    /// Off and Disabled both count as Off; any other state is Unknown.
    /// </summary>
    private static BleRadio Map(RadioState state) => state switch
    {
        RadioState.On => BleRadio.On,
        RadioState.Off or RadioState.Disabled => BleRadio.Off,
        _ => BleRadio.Unknown,
    };

    private void SetRadio(BleRadio state)
    {
        // Repeated states are dropped, so RadioStateChanged fires only on a real change, including
        // the first move away from Unknown.
        if (state == Radio)
        {
            return;
        }

        Radio = state;
        RadioStateChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnReceived(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
    {
        var name = args.Advertisement.LocalName;
        // "X12" pads the address to twelve uppercase hex digits, e.g. 0x1A2B3C gives
        // "0000001A2B3C"; an empty local name becomes null, and service UUIDs use Guid's lowercase
        // dashed form.
        Discovered?.Invoke(this, new BleAdvertisement(
            args.BluetoothAddress.ToString("X12"),
            string.IsNullOrEmpty(name) ? null : name,
            args.RawSignalStrengthInDBm,
            args.Advertisement.ServiceUuids.Select(uuid => uuid.ToString()).ToList()));
    }

    /// <summary>One device's GATT link. Characteristics are looked up once and held: a trainer's control
    /// point is written several times a second, and Windows stops delivering notifications for a
    /// characteristic object that is collected.</summary>
    private sealed class Connection : IBleConnection
    {
        private const string SignalStrength = "System.Devices.Aep.SignalStrength";

        private readonly BluetoothLEDevice device;
        private readonly Dictionary<Guid, GattDeviceService> services = [];
        /// <summary>
        /// Filled only by CharacteristicAsync; ServicesAsync and CharacteristicAsync both fill the
        /// services map, keyed by UUID.
        /// </summary>
        private readonly Dictionary<(Guid Service, Guid Characteristic), GattCharacteristic> characteristics = [];

        public Connection(BluetoothLEDevice device, string deviceId)
        {
            this.device = device;
            DeviceId = deviceId;
            // Only a status change to Disconnected raises Dropped.
            device.ConnectionStatusChanged += (changed, _) =>
            {
                if (changed.ConnectionStatus == BluetoothConnectionStatus.Disconnected)
                {
                    Dropped?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        public string DeviceId { get; }

        public string? Name => string.IsNullOrEmpty(device.Name) ? null : device.Name;

        public event EventHandler? Dropped;

        public async Task<IReadOnlyList<string>> ServicesAsync(CancellationToken cancellation = default)
        {
            // Uncached makes Windows ask the device again instead of answering from its own cache;
            // a failed status gives an empty list rather than an exception.
            var result = await device.GetGattServicesAsync(BluetoothCacheMode.Uncached).AsTask(cancellation);
            if (result.Status != GattCommunicationStatus.Success)
            {
                return [];
            }

            foreach (var service in result.Services)
            {
                // Each service is kept by its UUID, so a later CharacteristicAsync for it skips
                // the service lookup.
                services[service.Uuid] = service;
            }

            return result.Services.Select(service => service.Uuid.ToString()).ToList();
        }

        public async Task<bool> SubscribeAsync(string serviceId, string characteristicId, Action<byte[]> onValue, CancellationToken cancellation = default)
        {
            var characteristic = await CharacteristicAsync(serviceId, characteristicId, cancellation);
            if (characteristic is null)
            {
                return false;
            }

            // A control point only indicates; measurements notify.
            var properties = characteristic.CharacteristicProperties;
            // Notify is chosen when both are offered; a characteristic with neither gives None and
            // the call reports false without touching the peer.
            var configuration = properties.HasFlag(GattCharacteristicProperties.Notify)
                ? GattClientCharacteristicConfigurationDescriptorValue.Notify
                : properties.HasFlag(GattCharacteristicProperties.Indicate)
                    ? GattClientCharacteristicConfigurationDescriptorValue.Indicate
                    : GattClientCharacteristicConfigurationDescriptorValue.None;
            if (configuration == GattClientCharacteristicConfigurationDescriptorValue.None)
            {
                return false;
            }

            // The handler is attached before the peer is asked, so the first value is not missed.
            characteristic.ValueChanged += (_, changed) => onValue(changed.CharacteristicValue.ToArray());
            // The result is whether the peer accepted the configuration write; the handler above
            // stays attached either way.
            var status = await characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(configuration).AsTask(cancellation);
            return status == GattCommunicationStatus.Success;
        }

        public async Task<bool> WriteAsync(string serviceId, string characteristicId, byte[] value, bool withResponse, CancellationToken cancellation = default)
        {
            var characteristic = await CharacteristicAsync(serviceId, characteristicId, cancellation);
            if (characteristic is null)
            {
                return false;
            }

            // withResponse picks whether the peer must acknowledge; true and false map to
            // WriteWithResponse and WriteWithoutResponse.
            var result = await characteristic.WriteValueWithResultAsync(
                value.AsBuffer(),
                withResponse ? GattWriteOption.WriteWithResponse : GattWriteOption.WriteWithoutResponse).AsTask(cancellation);
            return result.Status == GattCommunicationStatus.Success;
        }

        /// <summary>Windows reports the signal of a device's association endpoint; a build or driver
        /// that keeps no reading, or does not know the endpoint, gives null.</summary>
        public async Task<int?> ReadRssiAsync(CancellationToken cancellation = default)
        {
            try
            {
                var endpoint = await DeviceInformation.CreateFromIdAsync(
                    device.DeviceId, [SignalStrength], DeviceInformationKind.AssociationEndpoint).AsTask(cancellation);
                // A reading counts only when the property is present and boxed as an int; anything
                // else gives null.
                return endpoint.Properties.TryGetValue(SignalStrength, out var value) && value is int rssi ? rssi : null;
            }
            catch (Exception ex) when (ex is ArgumentException or System.Runtime.InteropServices.COMException)
            {
                return null;
            }
        }

        public ValueTask DisposeAsync()
        {
            // The cached objects are dropped and disposed before the device itself, and nothing
            // here prevents further calls after it.
            characteristics.Clear();
            foreach (var service in services.Values)
            {
                service.Dispose();
            }

            services.Clear();
            device.Dispose();
            return ValueTask.CompletedTask;
        }

        private async Task<GattCharacteristic?> CharacteristicAsync(string serviceId, string characteristicId, CancellationToken cancellation)
        {
            (Guid Service, Guid Characteristic) key = (Guid.Parse(serviceId), Guid.Parse(characteristicId));
            if (characteristics.TryGetValue(key, out var known))
            {
                return known;
            }

            // Lookups that fail return null and cache nothing, so a later call queries the device
            // again.
            if (!services.TryGetValue(key.Service, out var service))
            {
                var found = await device.GetGattServicesForUuidAsync(key.Service, BluetoothCacheMode.Uncached).AsTask(cancellation);
                if (found.Status != GattCommunicationStatus.Success || found.Services.Count == 0)
                {
                    return null;
                }

                // When the device reports several services with this UUID, the first is used; the
                // same holds for characteristics below.
                service = services[key.Service] = found.Services[0];
            }

            var result = await service.GetCharacteristicsForUuidAsync(key.Characteristic, BluetoothCacheMode.Uncached).AsTask(cancellation);
            if (result.Status != GattCommunicationStatus.Success || result.Characteristics.Count == 0)
            {
                return null;
            }

            return characteristics[key] = result.Characteristics[0];
        }
    }
}
