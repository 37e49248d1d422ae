// Stands in for the server that publishes the shared catalogs (bundledWorkouts, bundledCourses):
// at start it writes seed.json's documents through the DocumentStore, as the Admin SDK would.
using System.Text.Json.Nodes;

namespace FirebaseStandIn;

internal static class Seed
{
    /// <summary>
    /// Reads <c>seed.json</c> beside the program (<c>{project, collections: {collection: {id: fields}}}</c>,
    /// fields as plain JSON) and stores each document; without the file nothing is seeded.
    /// </summary>
    public static void SeedCatalogs(this WebApplication app)
    {
        var file = Path.Combine(AppContext.BaseDirectory, "seed.json");
        if (!File.Exists(file))
        {
            return;
        }

        var seed = JsonNode.Parse(File.ReadAllText(file))!;
        var store = app.Services.GetRequiredService<DocumentStore>();
        var project = seed["project"]!.GetValue<string>();
        foreach (var (collection, documents) in seed["collections"]!.AsObject())
        {
            foreach (var (id, fields) in documents!.AsObject())
            {
                store.Patch($"projects/{project}/databases/(default)/documents/{collection}/{id}", Fields(fields!.AsObject()));
            }
        }
    }

    private static JsonObject Fields(JsonObject plain) => new(plain.Select(p => KeyValuePair.Create(p.Key, (JsonNode?)Typed(p.Value!))));

    /// <summary>Plain JSON as Firestore's typed values; whole numbers become integers, as the SDKs send them.</summary>
    private static JsonObject Typed(JsonNode value) => value switch
    {
        JsonObject map => new() { ["mapValue"] = new JsonObject { ["fields"] = Fields(map) } },
        JsonArray list => new() { ["arrayValue"] = new JsonObject { ["values"] = new JsonArray([.. list.Select(v => (JsonNode?)Typed(v!))]) } },
        _ when value.GetValueKind() == System.Text.Json.JsonValueKind.String => new() { ["stringValue"] = value.GetValue<string>() },
        _ when value.GetValueKind() is System.Text.Json.JsonValueKind.True or System.Text.Json.JsonValueKind.False => new() { ["booleanValue"] = value.GetValue<bool>() },
        _ when value.AsValue().TryGetValue<long>(out var whole) => new() { ["integerValue"] = whole.ToString(System.Globalization.CultureInfo.InvariantCulture) },
        _ => new() { ["doubleValue"] = value.GetValue<double>() },
    };
}
