// Stands in for a Bluetooth heart-rate strap (Heart Rate Service 0x180D): Heart Rate Measurement
// (0x2A37) notifications from the simulated rider's heart rate, with sensor contact reported.
namespace BleStandIn;

public sealed class StandInHeartRateStrap(string id, string name)
    : StandInDevice(id, name, HeartRateService, (HeartRateMeasurement, false))
{
    private const ushort HeartRateService = 0x180D;
    private const ushort HeartRateMeasurement = 0x2A37;

    public int HeartRate { get; set; } = 120;

    /// <summary>
    /// One measurement: flags (bit 0 a 16-bit value, bit 2 contact detection supported, bit 1
    /// contact detected: the strap is worn), then the heart rate, little-endian.
    /// </summary>
    public void Tick()
    {
        bool wide = HeartRate > byte.MaxValue;
        byte flags = (byte)(0x06 | (wide ? 0x01 : 0));
        Notify(HeartRateMeasurement, wide ? [flags, (byte)HeartRate, (byte)(HeartRate >> 8)] : [flags, (byte)HeartRate]);
    }
}
