namespace BradaVel.Core.Data;

/// <summary>
/// Tolerant reads of decoded Firestore fields: a missing field or a value of the wrong type gives
/// null instead of throwing, so one bad field never takes a whole document down.
/// </summary>
public static class FirestoreValue
{
    public static object? Get(IReadOnlyDictionary<string, object?> fields, string key) =>
        fields.TryGetValue(key, out var value) ? value : null;

    public static string? String(object? value) => value as string;

    public static int? Int(object? value) => Int64(value) is { } v && v >= int.MinValue && v <= int.MaxValue ? (int)v : null;

    /// <summary>Whole numbers only; a double counts when it has no fraction.</summary>
    public static long? Int64(object? value) => value switch
    {
        long l => l,
        int i => i,
        double d when d == Math.Floor(d) && !double.IsInfinity(d) => (long)d,
        _ => null,
    };

    public static double? Double(object? value) => value switch
    {
        double d => d,
        long l => l,
        int i => i,
        float f => f,
        _ => null,
    };

    public static bool? Bool(object? value) => value as bool?;
}
