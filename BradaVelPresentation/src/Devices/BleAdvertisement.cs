/*
 * Holds one scanned device as an immutable record: its id, an optional name and RSSI, and its
 * service ids.
 */
namespace BradaVel.Presentation.Devices;

public sealed record BleAdvertisement(string DeviceId, string? Name, int? Rssi, IReadOnlyList<string> Services);
