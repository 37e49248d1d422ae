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
    private readonly Lock gate = new();
    private readonly Dictionary<DeviceType, (IBleConnection Link, string Name)> connections = [];
    private TrainerControl? trainer;

    public event Action<DeviceType, string>? Paired;
    public event Action<DeviceType>? Forgotten;

    /// <summary>Null while no trainer is connected; a reconnect gives a new instance.</summary>
    public TrainerControl? Trainer
    {
        get
        {
            lock (gate)
            {
                return trainer;
            }
        }
    }

    /// <summary>Null when nothing is connected in the role.</summary>
    public string? ConnectedName(DeviceType role)
    {
        lock (gate)
        {
            return connections.TryGetValue(role, out var connected) ? connected.Name : null;
        }
    }

    public bool IsConnected(DeviceType role)
    {
        lock (gate)
        {
            return connections.ContainsKey(role);
        }
    }

    /// <summary>
    /// Listens for the given time and lists what was heard, strongest first. Only devices in a role
    /// the hub can read appear. A device's name and services may come in separate advertisements
    /// (advertisement and scan response), so they are merged per device.
    /// </summary>
    public async Task<IReadOnlyList<DeviceRow>> ScanAsync(TimeSpan listenFor, CancellationToken cancellation = default)
    {
        var heard = new Dictionary<string, BleAdvertisement>();
        void OnDiscovered(object? sender, BleAdvertisement seen)
        {
            lock (heard)
            {
                heard[seen.DeviceId] = heard.TryGetValue(seen.DeviceId, out var earlier)
                    ? seen with { Name = seen.Name ?? earlier.Name, Rssi = seen.Rssi ?? earlier.Rssi, Services = [.. earlier.Services.Union(seen.Services, GattIds.Comparer)] }
                    : seen;
            }
        }

        transport.Discovered += OnDiscovered;
        try
        {
            await transport.StartScanAsync(cancellation);
            await Task.Delay(listenFor, cancellation);
        }
        finally
        {
            await transport.StopScanAsync();
            transport.Discovered -= OnDiscovered;
        }

        var rows = new List<DeviceRow>();
        lock (heard)
        {
            foreach (var seen in heard.Values)
            {
                if (RoleOf(seen.Services) is not { } role) continue;
                rows.Add(new DeviceRow(seen.DeviceId, seen.Name ?? seen.DeviceId, role, seen.Rssi ?? 0,
                    IsConnectedTo(role, seen.DeviceId), savedDevices.Get(role)?.Id == seen.DeviceId));
            }
        }
        // RSSI 0 is no reading, so it sorts after every real one.
        return [.. rows.OrderByDescending(row => row.Rssi < 0 ? row.Rssi : int.MinValue)];
    }

    /// <summary>
    /// Connects the device in the role, replacing whatever held it, and feeds its data into the hub.
    /// A device not saved in the role before is saved and reported as <see cref="Paired"/>; false when
    /// it cannot be reached or offers nothing the role reads.
    /// </summary>
    public async Task<bool> ConnectAsync(DeviceType role, string deviceId, CancellationToken cancellation = default)
    {
        IBleConnection link;
        try
        {
            link = await transport.ConnectAsync(deviceId, cancellation);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            log($"{role}: {deviceId} not reached: {ex.Message}");
            return false;
        }

        var subscribed = role switch
        {
            DeviceType.SmartTrainer => await link.SubscribeAsync(GattIds.FitnessMachine, GattIds.IndoorBikeData, hub.OnIndoorBikeData, cancellation),
            DeviceType.HeartRate => await link.SubscribeAsync(GattIds.HeartRate, GattIds.HeartRateMeasurement, hub.OnHeartRateMeasurement, cancellation),
            _ => false,
        };
        if (!subscribed)
        {
            log($"{role}: {deviceId} offers no data this role reads");
            await link.DisposeAsync();
            return false;
        }

        var control = role == DeviceType.SmartTrainer ? await TrainerControl.OpenAsync(link, ergTap, log) : null;
        var saved = savedDevices.Get(role);
        var name = link.Name ?? (saved?.Id == deviceId ? saved.Name : deviceId);
        link.Dropped += (_, _) => OnDropped(role, link);
        IBleConnection? replaced;
        TrainerControl? stopping;
        lock (gate)
        {
            replaced = connections.Remove(role, out var previous) ? previous.Link : null;
            connections[role] = (link, name);
            stopping = role == DeviceType.SmartTrainer ? trainer : null;
            if (role == DeviceType.SmartTrainer) trainer = control;
        }
        // A workout on the replaced trainer ends before its link closes, so its diagnostics are saved.
        stopping?.ReportStopped();
        if (replaced is not null) await replaced.DisposeAsync();

        savedDevices.Save(role, new SavedDevice(deviceId, name));
        log($"{role}: connected to {name}");
        if (saved?.Id != deviceId) Paired?.Invoke(role, name);
        return true;
    }

    /// <summary>Disconnects the role and stops remembering its device, so it is not reconnected.</summary>
    public async Task ForgetAsync(DeviceType role)
    {
        IBleConnection? link;
        TrainerControl? stopping;
        lock (gate)
        {
            link = connections.Remove(role, out var connected) ? connected.Link : null;
            stopping = role == DeviceType.SmartTrainer ? trainer : null;
            if (role == DeviceType.SmartTrainer) trainer = null;
        }
        stopping?.ReportStopped();
        if (link is not null) await link.DisposeAsync();
        savedDevices.Forget(role);
        log($"{role}: forgotten");
        Forgotten?.Invoke(role);
    }

    /// <summary>The device stays saved, so the standing connect loop picks it up again.</summary>
    private void OnDropped(DeviceType role, IBleConnection link)
    {
        lock (gate)
        {
            if (!connections.TryGetValue(role, out var connected) || connected.Link != link) return;
            connections.Remove(role);
            if (role == DeviceType.SmartTrainer) trainer = null;
        }
        log($"{role}: link dropped");
        _ = link.DisposeAsync().AsTask();
    }

    private bool IsConnectedTo(DeviceType role, string deviceId)
    {
        lock (gate)
        {
            return connections.TryGetValue(role, out var connected) && connected.Link.DeviceId == deviceId;
        }
    }

    /// <summary>The trainer wins when a device offers both, as many trainers also relay heart rate.</summary>
    private static DeviceType? RoleOf(IReadOnlyList<string> services) =>
        services.Contains(GattIds.FitnessMachine, GattIds.Comparer) ? DeviceType.SmartTrainer
        : services.Contains(GattIds.HeartRate, GattIds.Comparer) ? DeviceType.HeartRate
        : null;
}
