using BradaVel.Presentation.Devices;
using BradaVel.Presentation.Riding;

namespace BradaVel.Presentation.Debug;

/// <summary>
/// A synthetic trainer and heart-rate belt for the debug workouts: it emits realistic byte frames
/// and feeds them through the app's own <see cref="SensorHub"/> parser - the same path a real FTMS
/// trainer takes, with no Bluetooth anywhere. Under ERG it chases the commanded target with a first
/// order lag, so a coached segment holds its band the way the real machine does; free-ride power is
/// independent of whatever target happens to be loaded.
/// </summary>
public sealed class SimulatedTrainer : IRideSensors
{
    /// <summary>How fast power chases a new target. 25% a tick lands inside a band within seconds, without snapping.</summary>
    private const double ChaseRate = 0.25;

    /// <summary>Steady output when no target is loaded, as on a resistance error state.</summary>
    private const int FreeRideWatts = 140;

    private readonly SensorHub hub;
    private readonly Random random;
    private double power;
    private double heartRate;
    private int tick;

    /// <param name="now">The clock for sensor freshness. Demo speed needs it driven in virtual time.</param>
    /// <param name="seed">Pins the jitter so a scenario grades the same way out of the box.</param>
    public SimulatedTrainer(Func<DateTimeOffset>? now = null, int seed = 1)
    {
        hub = new SensorHub(now);
        random = new Random(seed);
        heartRate = RestingHeartRate;
        IsPedaling = true;
        ErgEnabled = true;
    }

    /// <summary>Resting HR. Declared as a double so the easing has no cast in it.</summary>
    private const double RestingHeartRate = 95d;

    /// <summary>True while the trainer is reporting cadence. The end-of-ride freeze depends on it.</summary>
    public bool IsPedaling { get; private set; }

    /// <summary>True while the trainer holds the commanded target; false on a free-ride error state.</summary>
    public bool ErgEnabled { get; set; }

    /// <summary>True while the simulated HR belt is silent - for the HR auto-pause scenario.</summary>
    public bool HeartRateDropped { get; private set; }

    /// <summary>Stops the legs: a long-enough stop lets the ride auto-pause.</summary>
    public void StopPedaling() => IsPedaling = false;

    /// <summary>Gets the rider going again.</summary>
    public void ResumePedaling() => IsPedaling = true;

    /// <summary>Takes the HR belt off cleanly: no-strap, which trips the HR auto-pause at once.</summary>
    public void DropHeartRate() => HeartRateDropped = true;

    /// <summary>Puts a lost belt back on, so the HR auto-resume can be exercised rather than stay stuck.</summary>
    public void RestoreHeartRate() => HeartRateDropped = false;

    /// <inheritdoc />
    public RideSensorSample Sample(int elapsedSeconds, int targetWatts)
    {
        Emit(targetWatts);
        return hub.Sample(elapsedSeconds, targetWatts);
    }

    private void Emit(int targetWatts)
    {
        tick++;
        if (!IsPedaling)
        {
            // Power is reset, not eased, so pedalling restarts its chase from 0 W.
            power = 0;
            Push(watts: 0, cadence: 0);
            PushHeartRate();
            return;
        }

        // A zero or negative target counts as no target loaded, so the trainer falls back to free
        // ride even with ERG on.
        int aim = (ErgEnabled && targetWatts > 0) ? targetWatts : FreeRideWatts;
        // First-order lag: from 0 toward a 200 W aim, power goes 50, 87.5, 115.6, closing a
        // quarter of the remaining gap each tick.
        power += (aim - power) * ChaseRate;

        // Under ERG the noise scales with the target; in free ride the output wanders slowly.
        double noise = (ErgEnabled && targetWatts > 0)
            ? (random.NextDouble() - 0.5) * aim * 0.06
            : Math.Sin(tick / 8.0) * 18;

        // Noise can push low targets below zero, so the output is floored at 0 W before it goes on
        // the wire.
        int watts = Math.Max(0, (int)Math.Round(power + noise, MidpointRounding.AwayFromZero));
        // Next's upper bound is exclusive, so cadence stays within 80 to 88 rpm.
        int cadence = 84 + random.Next(-4, 5);

        Push(watts, cadence);
        PushHeartRate();
    }

    /// <summary>Easing the HR toward a target stands in for the cardiac lag a real belt shows.</summary>
    private void PushHeartRate()
    {
        // HR keeps easing even while the belt is dropped, so a restored belt reports a value that
        // matches the current effort rather than a stale one.
        heartRate += (RestingHeartRate + (power * 0.32) - heartRate) * 0.02;
        if (HeartRateDropped)
        {
            return;
        }

        // The clamp keeps the value inside one byte, so the checked cast cannot throw.
        int bpm = Math.Clamp((int)Math.Round(heartRate), 0, 255);
        // A flags byte of 0 marks the heart rate as a single 8-bit value in the next byte.
        hub.OnHeartRateMeasurement([0x00, checked((byte)bpm)]);
    }

    /// <summary>
    /// Flags word 0x0044: cadence and power present, after the always-present instantaneous speed,
    /// here a fixed 0x0BB8. Cadence goes up in half-rpm, so 84 rpm is 168 on the wire.
    /// </summary>
    private void Push(int watts, int cadence)
    {
        // Cadence at 88 rpm is 176 half-rpm, which still fits in the low byte; the high byte is
        // sent for the 16-bit field.
        int cadenceHalfRpm = cadence * 2;
        // Field order must match the flags: flags, speed, cadence, then power, each little-endian.
        hub.OnIndoorBikeData(
        [
            0x44, 0x00,
            0xB8, 0x0B,
            checked((byte)(cadenceHalfRpm & 0xFF)), checked((byte)((cadenceHalfRpm >> 8) & 0xFF)),
            checked((byte)(watts & 0xFF)), checked((byte)((watts >> 8) & 0xFF)),
        ]);
    }
}
