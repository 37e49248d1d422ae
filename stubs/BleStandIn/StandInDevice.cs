// Stands in for a Bluetooth LE peripheral's radio side and GATT server: its advertisement and
// signal strength, its service and characteristics (Bluetooth SIG 16-bit ids on the base UUID),
// subscriptions, notifications, and the links to it dropping or the device going out of range.
using BradaVel.Presentation.Devices;

namespace BleStandIn;

public abstract class StandInDevice
{
    private readonly Dictionary<string, bool> characteristics = new(StringComparer.OrdinalIgnoreCase);
    private readonly List<StandInLink> links = [];

    /// <param name="characteristics">Each characteristic's 16-bit id and whether it takes writes.</param>
    protected StandInDevice(string id, string name, ushort service, params (ushort Id, bool Writable)[] characteristics)
    {
        Id = id;
        Name = name;
        Service = Uuid(service);
        foreach (var (characteristic, writable) in characteristics) this.characteristics[Uuid(characteristic)] = writable;
    }

    public string Id { get; }

    public string Name { get; }

    public string Service { get; }

    /// <summary>How far the device sits from the radio; the RSSI follows from it.</summary>
    public double DistanceMeters { get; set; } = 1;

    public bool InRange { get; private set; } = true;

    /// <summary>Log-distance path loss in free space: -59 dBm at one metre, 20 dB weaker per tenfold distance.</summary>
    public int Rssi => (int)Math.Round(-59 - 20 * Math.Log10(Math.Max(DistanceMeters, 0.1)));

    internal StandInRadio? Radio { get; set; }

    /// <summary>A full 128-bit UUID from a Bluetooth SIG 16-bit id, on the SIG base UUID.</summary>
    public static string Uuid(ushort id) => $"0000{id:x4}-0000-1000-8000-00805f9b34fb";

    /// <summary>Every live link drops (interference, a flat battery's brown-out); the device stays in range.</summary>
    public void DropLinks()
    {
        StandInLink[] live;
        lock (links) live = [.. links];
        foreach (var link in live) link.Drop();
    }

    /// <summary>The device goes out of range: links drop, and it can neither be heard nor connected.</summary>
    public void Vanish()
    {
        InRange = false;
        DropLinks();
    }

    /// <summary>Back in range; a scan in progress hears it at once.</summary>
    public void Reappear()
    {
        InRange = true;
        Radio?.Advertise(this);
    }

    internal BleAdvertisement Advertisement() => new(Id, Name, Rssi, [Service]);

    internal StandInLink Open()
    {
        var link = new StandInLink(this);
        lock (links) links.Add(link);
        return link;
    }

    internal void Closed(StandInLink link)
    {
        lock (links) links.Remove(link);
        OnClosed(link);
    }

    internal bool Offers(string service, string characteristic) =>
        string.Equals(service, Service, StringComparison.OrdinalIgnoreCase) && characteristics.ContainsKey(characteristic);

    internal bool Writable(string service, string characteristic) =>
        Offers(service, characteristic) && characteristics[characteristic];

    /// <summary>Only writable characteristics get here; false is the GATT error a refused write gets.</summary>
    internal virtual bool Write(StandInLink link, string characteristic, byte[] value, bool withResponse) => false;

    private protected virtual void OnClosed(StandInLink link)
    {
    }

    /// <summary>One notification to every link subscribed to the characteristic.</summary>
    protected void Notify(ushort characteristic, byte[] value)
    {
        StandInLink[] live;
        lock (links) live = [.. links];
        foreach (var link in live) link.Deliver(Uuid(characteristic), value);
    }
}

/// <summary>One GATT link to a stand-in peripheral, as a connected client holds it.</summary>
internal sealed class StandInLink(StandInDevice device) : IBleConnection
{
    private readonly Dictionary<string, Action<byte[]>> subscriptions = new(StringComparer.OrdinalIgnoreCase);
    private volatile bool open = true;

    public string DeviceId => device.Id;

    public string? Name => device.Name;

    public event EventHandler? Dropped;

    public Task<IReadOnlyList<string>> ServicesAsync(CancellationToken cancellation = default) =>
        Task.FromResult<IReadOnlyList<string>>(open ? [device.Service] : []);

    public Task<bool> SubscribeAsync(string serviceId, string characteristicId, Action<byte[]> onValue, CancellationToken cancellation = default)
    {
        if (!open || !device.Offers(serviceId, characteristicId)) return Task.FromResult(false);
        lock (subscriptions) subscriptions[characteristicId] = onValue;
        return Task.FromResult(true);
    }

    public Task<bool> WriteAsync(string serviceId, string characteristicId, byte[] value, bool withResponse, CancellationToken cancellation = default) =>
        Task.FromResult(open && device.Writable(serviceId, characteristicId) && device.Write(this, characteristicId, value, withResponse));

    public Task<int?> ReadRssiAsync(CancellationToken cancellation = default) => Task.FromResult<int?>(open ? device.Rssi : null);

    public ValueTask DisposeAsync()
    {
        Close();
        return ValueTask.CompletedTask;
    }

    internal bool Subscribed(string characteristicId)
    {
        lock (subscriptions) return subscriptions.ContainsKey(characteristicId);
    }

    internal void Deliver(string characteristicId, byte[] value)
    {
        Action<byte[]>? onValue;
        lock (subscriptions) subscriptions.TryGetValue(characteristicId, out onValue);
        if (open) onValue?.Invoke(value);
    }

    internal void Drop()
    {
        if (!open) return;
        Close();
        Dropped?.Invoke(this, EventArgs.Empty);
    }

    private void Close()
    {
        if (!open) return;
        open = false;
        lock (subscriptions) subscriptions.Clear();
        device.Closed(this);
    }
}
