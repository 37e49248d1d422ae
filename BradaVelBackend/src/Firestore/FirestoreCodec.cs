/*
 * Converts between plain .NET values and Firestore's typed JSON values, where every value is an
 * object whose single member name gives its type. DecodeFields and EncodeFields handle a
 * document's field map, and each one calls the per-value Decode or Encode. Those recurse back into
 * the field-map methods for nested maps and arrays.
 */
using System.Collections;
using System.Globalization;
using System.Text.Json.Nodes;

namespace BradaVel.Backend.Firestore;

/// <summary>
/// Firestore's typed JSON values both ways. Integers travel as strings and come back as
/// <see cref="long"/>; arrays decode to <see cref="List{T}"/> of object and maps to dictionaries,
/// and both encode again, so a cached document round-trips.
/// </summary>
public static class FirestoreCodec
{
    /// <summary>The last segment of <c>projects/…/documents/…/{id}</c>.</summary>
    public static string IdFromName(string? name) =>
        name is null ? string.Empty : name[(name.LastIndexOf('/') + 1)..];

    public static IReadOnlyDictionary<string, object?> DecodeFields(JsonNode? fieldsObject)
    {
        // The ordinal comparer keeps keys that differ only in case as separate fields.
        var fields = new Dictionary<string, object?>(StringComparer.Ordinal);
        if (fieldsObject is JsonObject obj)
        {
            foreach (var (key, value) in obj)
            {
                fields[key] = Decode(value);
            }
        }
        return fields;
    }

    public static JsonObject EncodeFields(IReadOnlyDictionary<string, object?> fields)
    {
        var obj = new JsonObject();
        foreach (var (key, value) in fields)
        {
            obj[key] = Encode(value);
        }
        return obj;
    }

    private static object? Decode(JsonNode? value)
    {
        // An empty object, a non-object node, and any kind not listed below (nullValue among them)
        // all decode to null.
        if (value is not JsonObject typed || typed.Count == 0) return null;
        var (kind, node) = typed.First();
        // Integers arrive as JSON strings, so the text is parsed: "42" becomes 42L. Doubles and
        // booleans are read as their own JSON types.
        return kind switch
        {
            "stringValue" or "timestampValue" or "referenceValue" => node?.GetValue<string>(),
            "integerValue" => long.Parse(node!.ToString(), CultureInfo.InvariantCulture),
            "doubleValue" => node!.GetValue<double>(),
            "booleanValue" => node!.GetValue<bool>(),
            "arrayValue" => node?["values"] is JsonArray values ? values.Select(Decode).ToList() : new List<object?>(),
            "mapValue" => DecodeFields(node?["fields"]),
            _ => null,
        };
    }

    /// <summary>
    /// String is matched before IEnumerable, because a string enumerates as chars. The dictionary
    /// case also comes first, because a dictionary enumerates too. An int 7 encodes as
    /// {"integerValue":"7"}. Types with no case here, such as decimal, throw an ArgumentException.
    /// </summary>
    private static JsonObject Encode(object? value) => value switch
    {
        null => new JsonObject { ["nullValue"] = null },
        string s => new JsonObject { ["stringValue"] = s },
        bool b => new JsonObject { ["booleanValue"] = b },
        int or long => new JsonObject { ["integerValue"] = Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) },
        double or float => new JsonObject { ["doubleValue"] = Convert.ToDouble(value, CultureInfo.InvariantCulture) },
        IReadOnlyDictionary<string, object?> map => new JsonObject { ["mapValue"] = new JsonObject { ["fields"] = EncodeFields(map) } },
        IEnumerable list => new JsonObject
        {
            ["arrayValue"] = new JsonObject { ["values"] = new JsonArray([.. list.Cast<object?>().Select(Encode)]) },
        },
        _ => throw new ArgumentException($"Firestore cannot store a {value.GetType().Name}.", nameof(value)),
    };
}
