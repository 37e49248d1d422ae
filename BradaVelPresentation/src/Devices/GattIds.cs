namespace BradaVel.Presentation.Devices;

/// <summary>
/// The Bluetooth SIG services and characteristics the app speaks, as full 128-bit UUID strings
/// (lowercase, hyphenated, the form <see cref="Guid.ToString()"/> gives); transports may report
/// either case, so they are compared with <see cref="Comparer"/>.
/// </summary>
internal static class GattIds
{
    public const string FitnessMachine = "00001826-0000-1000-8000-00805f9b34fb";
    public const string IndoorBikeData = "00002ad2-0000-1000-8000-00805f9b34fb";
    public const string FitnessMachineControlPoint = "00002ad9-0000-1000-8000-00805f9b34fb";
    public const string HeartRate = "0000180d-0000-1000-8000-00805f9b34fb";
    public const string HeartRateMeasurement = "00002a37-0000-1000-8000-00805f9b34fb";

    public static readonly StringComparer Comparer = StringComparer.OrdinalIgnoreCase;
}
