using BradaVel.Presentation.Riding;

namespace BradaVel.Presentation.Devices;

/// <summary>
/// The app-wide live telemetry: parses the trainer's FTMS Indoor Bike Data and the strap's Heart
/// Rate Measurement notifications and keeps the latest readings for the ride to sample.
/// </summary>
public sealed class SensorHub(Func<DateTimeOffset>? now = null) : IRideSensors
{
    public int PowerWatts => throw new NotImplementedException();
    public int Cadence => throw new NotImplementedException();
    public bool TrainerReportsCadence => throw new NotImplementedException();

    public void SetSmoothingWindow(int seconds) => throw new NotImplementedException();

    public void OnIndoorBikeData(byte[] value) => throw new NotImplementedException();

    public void OnHeartRateMeasurement(byte[] value) => throw new NotImplementedException();

    public RideSensorSample Sample(int elapsedSeconds, int targetWatts) => throw new NotImplementedException();
}
