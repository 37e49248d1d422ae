namespace BradaVel.Core.Fit;

/// <summary>
/// The facts of the FIT protocol that the writer and the reader share, so a file this app writes
/// is read back by the same numbers.
/// </summary>
internal static class FitProtocol
{
    /// <summary>FIT time counts seconds from 1989-12-31 00:00 UTC.</summary>
    private const long EpochUnixSeconds = 631065600;

    // Global message numbers.
    public const ushort FileId = 0;
    public const ushort UserProfile = 3;
    public const ushort Session = 18;
    public const ushort Lap = 19;
    public const ushort Record = 20;
    public const ushort Activity = 34;

    /// <summary>The field number of every message's timestamp.</summary>
    public const byte Timestamp = 253;

    /// <summary>file_id.type of an activity file.</summary>
    public const byte ActivityFile = 4;

    private static readonly ushort[] CrcTable =
        [0x0000, 0xCC01, 0xD801, 0x1400, 0xF001, 0x3C00, 0x2800, 0xE401, 0xA001, 0x6C00, 0x7800, 0xB401, 0x5000, 0x9C01, 0x8801, 0x4400];

    public static uint Time(long unixMillis) => (uint)(unixMillis / 1000 - EpochUnixSeconds);

    public static long UnixMillis(long fitTime) => (fitTime + EpochUnixSeconds) * 1000;

    /// <summary>The FIT CRC-16, a nibble at a time as the protocol defines it.</summary>
    public static ushort Crc(ReadOnlySpan<byte> bytes)
    {
        ushort crc = 0;
        foreach (byte value in bytes)
        {
            crc = (ushort)((crc >> 4) ^ CrcTable[crc & 0xF] ^ CrcTable[value & 0xF]);
            crc = (ushort)((crc >> 4) ^ CrcTable[crc & 0xF] ^ CrcTable[value >> 4]);
        }
        return crc;
    }
}
