// Stands in for an FTMS smart trainer (Bluetooth SIG Fitness Machine Service 0x1826): Indoor Bike
// Data (0x2AD2) notifications built from the simulated rider's speed and cadence and the power the
// trainer's resistance model asks of them, and a Fitness Machine Control Point (0x2AD9) that
// answers each write with a Response Code indication carrying the standard's result codes. In ERG
// it holds the power Set Target Power asked for instead, until a simulation takes over.
namespace BleStandIn;

public sealed class StandInTrainer : StandInDevice
{
    private const ushort FitnessMachine = 0x1826;
    private const ushort IndoorBikeData = 0x2AD2;
    private const ushort ControlPoint = 0x2AD9;

    private const byte RequestControl = 0x00;
    private const byte SetTargetPower = 0x05;
    private const byte StartOrResume = 0x07;
    private const byte StopOrPause = 0x08;
    private const byte SetIndoorBikeSimulation = 0x11;
    private const byte ResponseCode = 0x80;

    private const byte Success = 0x01;
    private const byte OpCodeNotSupported = 0x02;
    private const byte InvalidParameter = 0x03;
    private const byte ControlNotPermitted = 0x05;

    /// <summary>Speed, cadence, total distance and power present (bit 0 clear: speed follows).</summary>
    private const ushort DataFlags = 0x0054;

    /// <summary>The rider and bike mass the trainer's own model assumes; FTMS gives it no way to be told.</summary>
    private const double ModelMassKg = 83;

    private readonly Lock gate = new();
    private readonly List<byte[]> writes = [];
    private StandInLink? controller;
    private double distanceMeters;

    /// <summary>The power Set Target Power asked it to hold (ERG); null before any, and once a simulation takes over.</summary>
    private int? targetWatts;

    /// <param name="controllable">False for a trainer that only broadcasts its data (no control point).</param>
    public StandInTrainer(string id, string name, bool controllable = true)
        : base(id, name, FitnessMachine, controllable ? [(IndoorBikeData, false), (ControlPoint, true)] : [(IndoorBikeData, false)])
    {
    }

    /// <summary>The rider: the speed the wheel turns at and the legs' cadence; cadence 0 is not pedalling.</summary>
    public double SpeedKmh { get; set; } = 25;

    public int Cadence { get; set; } = 90;

    /// <summary>Simulation parameters as the last accepted Set Indoor Bike Simulation Parameters left them.</summary>
    public double GradePercent { get; private set; }

    public double WindSpeedMetersPerSecond { get; private set; }

    public double RollingResistance { get; private set; } = 0.004;

    public double WindResistanceKgPerMeter { get; private set; } = 0.51;

    /// <summary>Started by Start or Resume, ended by Stop or Pause.</summary>
    public bool IsRunning { get; private set; }

    /// <summary>Every control point write received, in order, as sent.</summary>
    public IReadOnlyList<byte[]> ControlPointWrites
    {
        get
        {
            lock (gate) return [.. writes];
        }
    }

    /// <summary>The power holding the rider's speed takes against gravity, rolling and air resistance on the simulated road.</summary>
    public int PowerWatts
    {
        get
        {
            if (Cadence == 0) return 0;
            if (targetWatts is { } target) return target;
            var speed = SpeedKmh / 3.6;
            var slope = Math.Atan(GradePercent / 100);
            var force = ModelMassKg * 9.81 * (Math.Sin(slope) + RollingResistance * Math.Cos(slope))
                + WindResistanceKgPerMeter * Math.Pow(speed + WindSpeedMetersPerSecond, 2);
            return Math.Max(0, (int)Math.Round(force * speed));
        }
    }

    /// <summary>One second of riding: the distance grows and one Indoor Bike Data notification goes out.</summary>
    public void Tick()
    {
        var speed = Cadence == 0 ? 0 : SpeedKmh;
        distanceMeters += speed / 3.6;
        int speedField = (int)Math.Round(speed * 100);
        int cadenceField = Cadence * 2;
        int distance = (int)distanceMeters;
        short power = (short)PowerWatts;
        Notify(IndoorBikeData,
        [
            DataFlags & 0xFF, DataFlags >> 8,
            (byte)speedField, (byte)(speedField >> 8),
            (byte)cadenceField, (byte)(cadenceField >> 8),
            (byte)distance, (byte)(distance >> 8), (byte)(distance >> 16),
            (byte)power, (byte)(power >> 8),
        ]);
    }

    /// <summary>
    /// The control point takes only acknowledged writes from a client subscribed to its
    /// indications; anything else is refused at the GATT level. Each accepted write is answered,
    /// after the write itself completes, by an indication: 0x80, the request's op code, the result.
    /// </summary>
    internal override bool Write(StandInLink link, string characteristic, byte[] value, bool withResponse)
    {
        if (!withResponse || value.Length == 0 || !link.Subscribed(characteristic)) return false;
        byte result;
        lock (gate)
        {
            writes.Add([.. value]);
            result = Answer(link, value);
        }
        byte[] indication = [ResponseCode, value[0], result];
        _ = Task.Run(() => link.Deliver(characteristic, indication));
        return true;
    }

    /// <summary>Control is released with the link that held it.</summary>
    private protected override void OnClosed(StandInLink link)
    {
        lock (gate)
        {
            if (controller == link) controller = null;
        }
    }

    private byte Answer(StandInLink link, byte[] value)
    {
        byte opCode = value[0];
        if (opCode is not (RequestControl or SetTargetPower or StartOrResume or StopOrPause or SetIndoorBikeSimulation)) return OpCodeNotSupported;
        // Control belongs to one client at a time; every other op code needs it first.
        if (opCode == RequestControl)
        {
            if (value.Length != 1) return InvalidParameter;
            if (controller is not null && controller != link) return ControlNotPermitted;
            controller = link;
            return Success;
        }
        if (controller != link) return ControlNotPermitted;
        switch (opCode)
        {
            case StartOrResume when value.Length == 1:
                IsRunning = true;
                return Success;
            // 0x01 stops, 0x02 pauses; either way the trainer leaves the workout.
            case StopOrPause when value.Length == 2 && value[1] is 0x01 or 0x02:
                IsRunning = false;
                return Success;
            // Watts as a signed 16-bit value, little-endian.
            case SetTargetPower when value.Length == 3:
                targetWatts = (short)(value[1] | value[2] << 8);
                return Success;
            case SetIndoorBikeSimulation when value.Length == 7:
                targetWatts = null;
                WindSpeedMetersPerSecond = (short)(value[1] | value[2] << 8) / 1000.0;
                GradePercent = (short)(value[3] | value[4] << 8) / 100.0;
                RollingResistance = value[5] / 10000.0;
                WindResistanceKgPerMeter = value[6] / 100.0;
                return Success;
            default:
                return InvalidParameter;
        }
    }
}
