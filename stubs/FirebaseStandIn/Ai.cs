// Stands in for the app's AI proxy: the Anthropic Messages API (POST /v1/messages) for signed-in
// riders, authorised by their Firebase ID token. No language model runs here. A plain prompt is
// answered with a short text built from the request; a forced tool call is answered with an input
// built from that tool's input_schema (properties, types, enums, numeric bounds, array sizes),
// varied by a hash of the conversation, so every structured answer the app asks for parses.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace FirebaseStandIn;

internal static class Ai
{
    public static void MapAi(this WebApplication app) => app.MapPost("/v1/messages", MessagesAsync);

    /// <summary>The error body the Messages API sends: <c>{"type":"error","error":{"type","message"}}</c>.</summary>
    private static IResult Error(int code, string type, string message) =>
        Results.Json(new { type = "error", error = new { type, message } }, statusCode: code);

    private static async Task<IResult> MessagesAsync(HttpRequest request, Accounts accounts)
    {
        if (accounts.UserOf(request.Headers.Authorization) is null)
        {
            return Error(401, "authentication_error", "A valid Firebase ID token is required.");
        }

        JsonNode? body;
        try
        {
            body = await JsonNode.ParseAsync(request.Body);
        }
        catch (JsonException)
        {
            return Error(400, "invalid_request_error", "The body is not JSON.");
        }

        // The Messages API's own checks: a model, a positive max_tokens, and a conversation that
        // starts with the user and alternates.
        var messages = body?["messages"] as JsonArray;
        var roles = messages?.Select(m => m?["role"]?.GetValue<string>()).ToList() ?? [];
        if (body?["model"]?.GetValueKind() != JsonValueKind.String
            || body["max_tokens"] is not JsonValue maxTokens || !maxTokens.TryGetValue(out int tokens) || tokens < 1
            || roles.Count == 0 || roles.Where((role, i) => role != (i % 2 == 0 ? "user" : "assistant")).Any()
            || messages!.Any(m => m?["content"]?.GetValueKind() != JsonValueKind.String))
        {
            return Error(400, "invalid_request_error", "model, max_tokens and alternating user/assistant messages are required.");
        }

        var conversation = messages!.ToJsonString();
        var seed = Hash(conversation);
        JsonObject block;
        if (body["tool_choice"]?["type"]?.GetValue<string>() == "tool")
        {
            var name = body["tool_choice"]?["name"]?.GetValue<string>();
            if ((body["tools"] as JsonArray)?.FirstOrDefault(t => t?["name"]?.GetValue<string>() == name) is not JsonObject tool)
            {
                return Error(400, "invalid_request_error", $"tool_choice names a tool that is not in tools: {name}");
            }

            block = new JsonObject { ["type"] = "tool_use", ["id"] = "toolu_" + Accounts.NewToken()[..24], ["name"] = name, ["input"] = Generate(tool["input_schema"], name!, seed, 0) };
        }
        else
        {
            var words = messages!.Last()!["content"]!.GetValue<string>().Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
            block = new JsonObject
            {
                ["type"] = "text",
                ["text"] = $"On \"{string.Join(' ', words.Take(12))}{(words.Length > 12 ? " …" : "")}\": {words.Length} words read over {messages.Count} message(s).",
            };
        }

        return Results.Json(new JsonObject
        {
            ["id"] = "msg_" + Accounts.NewToken()[..24],
            ["type"] = "message",
            ["role"] = "assistant",
            ["model"] = body["model"]!.GetValue<string>(),
            ["content"] = new JsonArray(block),
            ["stop_reason"] = block["type"]!.GetValue<string>() == "tool_use" ? "tool_use" : "end_turn",
            ["stop_sequence"] = null,
        });
    }

    /// <summary>
    /// A value that keeps to <paramref name="schema"/>. A scalar is picked by <paramref name="seed"/>
    /// plus its <paramref name="index"/> in the nearest array, so the items of one array differ
    /// (e.g. distinct days) while nested objects and arrays get a seed of their own.
    /// </summary>
    private static JsonNode? Generate(JsonNode? schema, string key, uint seed, int index)
    {
        var pick = (int)((seed + (uint)index) % int.MaxValue);
        if (schema?["enum"] is JsonArray { Count: > 0 } choices)
        {
            return choices[pick % choices.Count]?.DeepClone();
        }

        switch (schema?["type"]?.GetValue<string>())
        {
            case "object":
                var value = new JsonObject();
                foreach (var (name, property) in schema["properties"] as JsonObject ?? [])
                {
                    var nested = property?["type"]?.GetValue<string>() is "object" or "array";
                    value[name] = Generate(property, name, Hash($"{(nested ? seed + (uint)index : seed)}/{name}"), index);
                }

                return value;
            case "array":
                var fewest = Bound(schema, "minItems") ?? 0;
                var most = Bound(schema, "maxItems") ?? fewest + 3;
                return new JsonArray([.. Enumerable.Range(0, fewest + pick % (most - fewest + 1)).Select(i => Generate(schema["items"], key, seed, i))]);
            case "integer" or "number":
                var low = Bound(schema, "minimum") ?? 0;
                return low + pick % ((Bound(schema, "maximum") ?? low + 100) - low + 1);
            case "boolean":
                return pick % 2 == 0;
            case "string":
                var text = $"{key} {index + 1}".PadRight(Bound(schema, "minLength") ?? 0, '.');
                return text[..Math.Min(text.Length, Bound(schema, "maxLength") ?? text.Length)];
            default:
                return null;
        }
    }

    private static int? Bound(JsonNode schema, string name) =>
        schema[name] is JsonValue value && value.TryGetValue(out double bound) ? (int)bound : null;

    /// <summary>FNV-1a, so the same request gets the same answer on every run.</summary>
    private static uint Hash(string text) =>
        Encoding.UTF8.GetBytes(text).Aggregate(2166136261u, (hash, b) => (hash ^ b) * 16777619u);
}
