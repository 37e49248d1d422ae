using System.Buffers.Binary;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;

namespace BradaVel.Core.Fit;

/// <summary>
/// A ride as a FIT activity file, written here rather than through an SDK so the whole format
/// lives in Core: the file id, the rider's weight, one record per recorded second, then one lap,
/// the session and the activity that sum the ride up.
/// </summary>
public static class RideFitExport
{
    // Base types: enum, uint8, uint16, uint32.
    private const byte BaseEnum = 0x00;
    private const byte BaseUInt8 = 0x02;
    private const byte BaseUInt16 = 0x84;
    private const byte BaseUInt32 = 0x86;

    /// <summary>Written as the base type's invalid value, which readers take for "not recorded".</summary>
    private const long NotRecorded = -1;

    public static byte[] FitData(Ride ride, int riderWeightKg, TimeZoneInfo? timeZone)
    {
        var samples = RecordedDataPoints.Parse(ride.DataPointsJson);
        uint start = FitProtocol.Time(ride.StartedAtMillis);
        // A skipped interval leaves a gap in the records: the ride ends at its last record, and its
        // elapsed time spans the gap while its timer time counts only the seconds ridden.
        uint end = samples.Count > 0 ? FitProtocol.Time(samples[^1].TimestampMillis) : start + (uint)ride.DurationSeconds;
        long elapsed = (end - start) * 1000L;
        long millis = ride.DurationSeconds * 1000L;
        long distance = (long)Math.Round(ride.DistanceMeters * 100);
        var file = new FitWriter();

        // type activity, manufacturer "development", product 0, time created.
        file.Message(0, FitProtocol.FileId, [new(0, BaseEnum, FitProtocol.ActivityFile), new(1, BaseUInt16, 255), new(2, BaseUInt16, 0), new(4, BaseUInt32, start)]);
        if (riderWeightKg > 0)
        {
            // weight, in tenths of a kilogram.
            file.Message(1, FitProtocol.UserProfile, [new(4, BaseUInt16, riderWeightKg * 10)]);
        }
        for (int i = 0; i < samples.Count; i++)
        {
            RecordedDataPoint sample = samples[i];
            FitField[] record =
            [
                new(FitProtocol.Timestamp, BaseUInt32, FitProtocol.Time(sample.TimestampMillis)),
                new(7, BaseUInt16, sample.PowerWatts),
                new(4, BaseUInt8, sample.Cadence),
                new(3, BaseUInt8, HeartRate(sample.HeartRate)),
            ];
            file.Message(2, FitProtocol.Record, record, define: i == 0);
        }
        // event lap, event type stop, lap trigger session end, sport cycling.
        file.Message(3, FitProtocol.Lap,
        [
            new(FitProtocol.Timestamp, BaseUInt32, end), new(254, BaseUInt16, 0), new(0, BaseEnum, 9), new(1, BaseEnum, 1),
            new(2, BaseUInt32, start), new(7, BaseUInt32, elapsed), new(8, BaseUInt32, millis), new(9, BaseUInt32, distance),
            new(15, BaseUInt8, HeartRate(ride.AvgHeartRate)), new(16, BaseUInt8, HeartRate(ride.MaxHeartRate)),
            new(17, BaseUInt8, ride.AvgCadence), new(19, BaseUInt16, ride.AvgPowerWatts), new(20, BaseUInt16, ride.MaxPowerWatts),
            new(24, BaseEnum, 7), new(25, BaseEnum, 2),
        ]);
        // event session, event type stop, sport cycling, one lap; TSS in tenths, IF in thousandths,
        // work in joules, threshold power the FTP the ride was ridden on.
        file.Message(4, FitProtocol.Session,
        [
            new(FitProtocol.Timestamp, BaseUInt32, end), new(254, BaseUInt16, 0), new(0, BaseEnum, 8), new(1, BaseEnum, 1),
            new(2, BaseUInt32, start), new(5, BaseEnum, 2), new(7, BaseUInt32, elapsed), new(8, BaseUInt32, millis), new(9, BaseUInt32, distance),
            new(16, BaseUInt8, HeartRate(ride.AvgHeartRate)), new(17, BaseUInt8, HeartRate(ride.MaxHeartRate)),
            new(18, BaseUInt8, ride.AvgCadence), new(20, BaseUInt16, ride.AvgPowerWatts), new(21, BaseUInt16, ride.MaxPowerWatts),
            new(25, BaseUInt16, 0), new(26, BaseUInt16, 1), new(34, BaseUInt16, ride.NormalizedPowerWatts),
            new(35, BaseUInt16, (long)Math.Round(ride.Tss * 10)), new(36, BaseUInt16, (long)Math.Round(ride.IntensityFactor * 1000)),
            new(45, BaseUInt16, ride.FtpWatts), new(48, BaseUInt32, (long)Math.Round(ride.Kilojoules * 1000)),
        ]);
        // The local timestamp is what lets a reader show the ride at the rider's own wall-clock time.
        TimeSpan offset = (timeZone ?? TimeZoneInfo.Local).GetUtcOffset(ride.StartedAt.AddSeconds(end - start));
        // total timer time, one session, type manual, event activity, event type stop.
        file.Message(5, FitProtocol.Activity,
        [
            new(FitProtocol.Timestamp, BaseUInt32, end), new(0, BaseUInt32, millis), new(1, BaseUInt16, 1), new(2, BaseEnum, 0),
            new(3, BaseEnum, 26), new(4, BaseEnum, 1), new(5, BaseUInt32, end + (long)offset.TotalSeconds),
        ]);
        return file.ToArray();
    }

    /// <summary>No heart rate is recorded as 0, which FIT would read as a real 0 bpm.</summary>
    private static long HeartRate(int bpm) => bpm > 0 ? bpm : NotRecorded;

    private readonly record struct FitField(byte Number, byte BaseType, long Value)
    {
        public int Size => BaseType switch { BaseUInt32 => 4, BaseUInt16 => 2, _ => 1 };
    }

    /// <summary>Little-endian definition and data messages after a 14-byte header, then the file CRC.</summary>
    private sealed class FitWriter
    {
        private const int HeaderSize = 14;
        private readonly List<byte> bytes = [.. new byte[HeaderSize]];

        public void Message(byte local, ushort global, FitField[] fields, bool define = true)
        {
            if (define)
            {
                // Definition header, reserved, architecture little-endian, global number, field count.
                bytes.AddRange([(byte)(0x40 | local), 0, 0, (byte)global, (byte)(global >> 8), (byte)fields.Length]);
                foreach (FitField field in fields)
                {
                    bytes.AddRange([field.Number, (byte)field.Size, field.BaseType]);
                }
            }
            bytes.Add(local);
            foreach (FitField field in fields)
            {
                // All ones is the invalid value; a real value is kept just below it.
                long invalid = (1L << (8 * field.Size)) - 1;
                long value = field.Value < 0 ? invalid : Math.Min(field.Value, invalid - 1);
                for (int i = 0; i < field.Size; i++)
                {
                    bytes.Add((byte)(value >> (8 * i)));
                }
            }
        }

        public byte[] ToArray()
        {
            var file = new byte[bytes.Count + 2];
            bytes.CopyTo(file);
            // Header size, protocol 1.0, profile 21.00, data size, ".FIT", header CRC.
            file[0] = HeaderSize;
            file[1] = 0x10;
            BinaryPrimitives.WriteUInt16LittleEndian(file.AsSpan(2), 2100);
            BinaryPrimitives.WriteUInt32LittleEndian(file.AsSpan(4), (uint)(bytes.Count - HeaderSize));
            ".FIT"u8.CopyTo(file.AsSpan(8));
            BinaryPrimitives.WriteUInt16LittleEndian(file.AsSpan(12), FitProtocol.Crc(file.AsSpan(0, 12)));
            BinaryPrimitives.WriteUInt16LittleEndian(file.AsSpan(bytes.Count), FitProtocol.Crc(file.AsSpan(0, bytes.Count)));
            return file;
        }
    }
}
