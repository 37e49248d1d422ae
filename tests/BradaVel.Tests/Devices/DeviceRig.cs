using BleStandIn;
using BradaVel.Core.Ble;
using BradaVel.Presentation.Devices;
using BradaVel.Presentation.Settings;

namespace BradaVel.Tests.Devices;

/// <summary>A radio with a trainer and a strap in range, and the app's coordinator over it, saving to a temp file.</summary>
internal sealed class DeviceRig : IDisposable
{
    /// <summary>
    /// The GUID-suffixed ids and a temp directory per rig keep saved devices from leaking between
    /// tests.
    /// </summary>
    public DeviceRig(SensorHub? hub = null, Action<ErgEvent>? ergTap = null, bool controllable = true)
    {
        Trainer = Radio.Add(new StandInTrainer($"trainer-{Guid.NewGuid():N}", "KICKR CORE 5A1C", controllable));
        Strap = Radio.Add(new StandInHeartRateStrap($"strap-{Guid.NewGuid():N}", "TICKR 09F3") { DistanceMeters = 3 });
        Hub = hub ?? new SensorHub();
        Saved = new SavedDeviceStore(new JsonKeyValueStore(StorePath));
        // Erg records events only when no tap is passed in; with a tap, it stays empty.
        Coordinator = new BleCoordinator(Radio, Hub, Saved, ergTap ?? Erg.Add, _ => { });
    }

    /// <summary>
    /// Property initializers run before the constructor body, so StorePath is usable in the
    /// constructor.
    /// </summary>
    public string Directory { get; } = System.IO.Directory.CreateTempSubdirectory("bradavel-ble-").FullName;
    public string StorePath => Path.Combine(Directory, "devices.json");
    public StandInRadio Radio { get; } = new();
    public StandInTrainer Trainer { get; }
    public StandInHeartRateStrap Strap { get; }
    public SensorHub Hub { get; }
    public SavedDeviceStore Saved { get; }
    public List<ErgEvent> Erg { get; } = [];
    public BleCoordinator Coordinator { get; }

    /// <summary>
    /// Deletes the saved-device file along with the directory.
    /// </summary>
    public void Dispose() => System.IO.Directory.Delete(Directory, recursive: true);
}
