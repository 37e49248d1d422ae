using System.Buffers.Binary;

namespace BradaVel.Core.Fit;

/// <summary>One data message: its global number and the single whole-number fields it holds.</summary>
internal sealed record FitMessage(ushort Global, IReadOnlyDictionary<byte, long> Fields)
{
    /// <summary>Null when the field is absent or holds its type's invalid value.</summary>
    public long? this[byte field] => Fields.TryGetValue(field, out long value) ? value : null;
}

/// <summary>
/// Reads the data messages of a FIT file as any device writes them: definitions in any field order
/// and either byte order, compressed timestamps, developer fields (skipped). Strings, floats,
/// signed values and arrays are skipped too, as nothing here reads them.
/// </summary>
internal static class FitReader
{
    private sealed record FieldDefinition(byte Number, int Size, byte BaseType);

    private sealed record Definition(ushort Global, bool BigEndian, FieldDefinition[] Fields, int DeveloperBytes);

    /// <summary>Throws <see cref="FormatException"/> for anything but a whole, intact FIT file.</summary>
    public static List<FitMessage> Read(byte[] data)
    {
        int headerSize = data.Length > 0 ? data[0] : 0;
        if (headerSize < 12 || data.Length < headerSize + 2 || !data.AsSpan(8, 4).SequenceEqual(".FIT"u8))
            throw new FormatException("No FIT header.");
        long end = headerSize + (long)BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(4));
        if (end + 2 > data.Length)
            throw new FormatException("The file is cut short.");
        // A header CRC of 0 means the writer did not compute one.
        if (headerSize >= 14 && BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(12)) is var headerCrc and not 0
            && headerCrc != FitProtocol.Crc(data.AsSpan(0, 12)))
            throw new FormatException("The header CRC does not match.");
        if (BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan((int)end)) != FitProtocol.Crc(data.AsSpan(0, (int)end)))
            throw new FormatException("The file CRC does not match.");

        var definitions = new Dictionary<int, Definition>();
        var messages = new List<FitMessage>();
        long lastTimestamp = 0;
        int position = headerSize;
        int Take(int count)
        {
            if (position + count > end)
                throw new FormatException("A message runs past the end of the data.");
            position += count;
            return position - count;
        }

        while (position < end)
        {
            byte header = data[Take(1)];
            bool compressed = (header & 0x80) != 0;
            if (!compressed && (header & 0x40) != 0)
            {
                int at = Take(5);
                bool bigEndian = data[at + 1] == 1;
                ushort global = bigEndian
                    ? BinaryPrimitives.ReadUInt16BigEndian(data.AsSpan(at + 2))
                    : BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(at + 2));
                int count = data[at + 4];
                at = Take(count * 3);
                FieldDefinition[] fields = [.. Enumerable.Range(0, count).Select(i => new FieldDefinition(data[at + i * 3], data[at + i * 3 + 1], data[at + i * 3 + 2]))];
                int developerBytes = 0;
                if ((header & 0x20) != 0)
                {
                    int developerCount = data[Take(1)];
                    at = Take(developerCount * 3);
                    developerBytes = Enumerable.Range(0, developerCount).Sum(i => data[at + i * 3 + 1]);
                }
                definitions[header & 0x0F] = new Definition(global, bigEndian, fields, developerBytes);
                continue;
            }

            // A compressed timestamp header carries a local type of 0-3 and the low 5 bits of the time.
            int local = compressed ? (header >> 5) & 0x03 : header & 0x0F;
            if (!definitions.TryGetValue(local, out Definition? definition))
                throw new FormatException("A data message has no definition.");
            var values = new Dictionary<byte, long>();
            foreach (FieldDefinition field in definition.Fields)
            {
                if (Value(data.AsSpan(Take(field.Size), field.Size), field.BaseType, definition.BigEndian) is { } value)
                    values[field.Number] = value;
            }
            Take(definition.DeveloperBytes);
            if (compressed)
            {
                int offset = header & 0x1F;
                long timestamp = (lastTimestamp & ~0x1FL) + offset;
                values[FitProtocol.Timestamp] = offset < (lastTimestamp & 0x1F) ? timestamp + 0x20 : timestamp;
            }
            if (values.TryGetValue(FitProtocol.Timestamp, out long time))
                lastTimestamp = time;
            messages.Add(new FitMessage(definition.Global, values));
        }
        return messages;
    }

    /// <summary>
    /// An unsigned whole number of the field's own size (enum, uint8/16/32 and their z forms); null
    /// for the type's invalid value - all ones, or 0 for the z forms - and for any other field.
    /// </summary>
    private static long? Value(ReadOnlySpan<byte> bytes, byte baseType, bool bigEndian)
    {
        int type = baseType & 0x1F;
        long? value = (type, bytes.Length) switch
        {
            (0 or 2 or 10, 1) => bytes[0],
            (4 or 11, 2) => bigEndian ? BinaryPrimitives.ReadUInt16BigEndian(bytes) : BinaryPrimitives.ReadUInt16LittleEndian(bytes),
            (6 or 12, 4) => bigEndian ? BinaryPrimitives.ReadUInt32BigEndian(bytes) : BinaryPrimitives.ReadUInt32LittleEndian(bytes),
            _ => null,
        };
        long invalid = type >= 10 ? 0 : (1L << (8 * bytes.Length)) - 1;
        return value == invalid ? null : value;
    }
}
