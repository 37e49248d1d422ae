using BradaVel.Presentation.Riding;

namespace BradaVel.Presentation.Devices;

/// <summary>
/// The app-wide live telemetry: parses the trainer's FTMS Indoor Bike Data and the strap's Heart
/// Rate Measurement notifications and keeps the latest readings for the ride to sample.
/// </summary>
public sealed class SensorHub(Func<DateTimeOffset>? now = null) : IRideSensors
{
    /// <summary>A reading older than this has gone quiet: trainers and straps notify at least once a second.</summary>
    private static readonly TimeSpan Freshness = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Indoor Bike Data field sizes in flag-bit order, up to Instantaneous Power (bit 6): speed,
    /// average speed, cadence, average cadence, distance (24-bit), resistance, power.
    /// </summary>
    private static readonly int[] BikeFieldSizes = [2, 2, 2, 2, 3, 2, 2];

    private readonly Func<DateTimeOffset> clock = now ?? (() => DateTimeOffset.UtcNow);
    private readonly Lock gate = new();
    private readonly Queue<(DateTimeOffset At, int Watts)> power = new();
    private (DateTimeOffset At, int Value)? cadence;
    private (DateTimeOffset At, int Value)? heartRate;
    private int smoothingSeconds;

    /// <summary>The average over the smoothing window that ends at the newest reading; 0 once the trainer goes quiet.</summary>
    public int PowerWatts
    {
        get
        {
            lock (gate)
            {
                return power.Count == 0 || clock() - power.Last().At > Freshness
                    ? 0
                    : (int)Math.Round(power.Average(r => r.Watts), MidpointRounding.AwayFromZero);
            }
        }
    }

    public int Cadence => Latest(ref cadence);

    /// <summary>True while the trainer's own data carries cadence, so no separate cadence sensor is needed.</summary>
    public bool TrainerReportsCadence
    {
        get
        {
            lock (gate)
            {
                return cadence is { } reading && clock() - reading.At <= Freshness;
            }
        }
    }

    private int HeartRate => Latest(ref heartRate);

    /// <summary>0 (or less) keeps only the newest reading: no smoothing.</summary>
    public void SetSmoothingWindow(int seconds)
    {
        lock (gate)
        {
            smoothingSeconds = Math.Max(0, seconds);
        }
    }

    /// <summary>
    /// FTMS Indoor Bike Data (0x2AD2): a little-endian flags word, then only the fields it marks.
    /// Bit 0 is inverted (clear means instantaneous speed follows). A frame cut short keeps the
    /// fields that arrived whole.
    /// </summary>
    public void OnIndoorBikeData(byte[] value)
    {
        if (value.Length < 2) return;
        int flags = value[0] | value[1] << 8;
        int offset = 2;
        for (int bit = 0; bit < BikeFieldSizes.Length; bit++)
        {
            bool present = bit == 0 ? (flags & 1) == 0 : (flags & (1 << bit)) != 0;
            if (!present) continue;
            if (value.Length < offset + BikeFieldSizes[bit]) return;
            int field = value[offset] | value[offset + 1] << 8;
            lock (gate)
            {
                var at = clock();
                if (bit == 2)
                {
                    // Cadence travels in half revolutions per minute.
                    cadence = (at, field / 2);
                }
                else if (bit == 6)
                {
                    // Power is signed; back-pedalling reads as no power rather than negative work.
                    power.Enqueue((at, Math.Max(0, (int)(short)field)));
                    while (power.Count > 1 && power.Peek().At <= at - TimeSpan.FromSeconds(smoothingSeconds))
                    {
                        power.Dequeue();
                    }
                }
            }
            offset += BikeFieldSizes[bit];
        }
    }

    /// <summary>
    /// Heart Rate Measurement (0x2A37): flags bit 0 picks an 8- or 16-bit value right after the
    /// flags. A strap that supports contact detection (bit 2) and reports no contact (bit 1 clear)
    /// is off the chest, so its number is ignored and the reading goes stale.
    /// </summary>
    public void OnHeartRateMeasurement(byte[] value)
    {
        if (value.Length < 2) return;
        byte flags = value[0];
        if ((flags & 0x06) == 0x04) return;
        bool wide = (flags & 0x01) != 0;
        if (wide && value.Length < 3) return;
        int bpm = wide ? value[1] | value[2] << 8 : value[1];
        lock (gate)
        {
            heartRate = (clock(), bpm);
        }
    }

    /// <summary>The target is not needed: the hub reports what the sensors deliver, whatever was asked.</summary>
    public RideSensorSample Sample(int elapsedSeconds, int targetWatts) => new(PowerWatts, Cadence, HeartRate);

    private int Latest(ref (DateTimeOffset At, int Value)? reading)
    {
        lock (gate)
        {
            return reading is { } r && clock() - r.At <= Freshness ? r.Value : 0;
        }
    }
}
