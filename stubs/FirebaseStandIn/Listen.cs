// Stands in for Cloud Firestore's Listen stream (google.firestore.v1.Firestore/Listen). Instead of
// bidirectional gRPC it is one HTTP POST to .../documents:listen whose body is a JSON array of the
// ListenRequests (proto3 JSON) and whose response is newline-delimited ListenResponse JSON, read by
// stubs/Google.Cloud.Firestore.V1.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;

namespace FirebaseStandIn;

/// <summary>One added target: its id and the full name of the collection it watches.</summary>
internal sealed record ListenTarget(int TargetId, string Collection);

internal static class Listen
{
    public static void MapListen(this WebApplication app) =>
        app.MapPost("/v1/projects/{project}/databases/(default)/documents:listen", ListenAsync);

    /// <summary>
    /// Sends every document in the watched collections, then CURRENT, then each change made
    /// through the store until the client goes away. A user may watch only collections under
    /// <c>users/{own uid}</c>.
    /// </summary>
    private static async Task ListenAsync(string project, HttpContext context, Accounts accounts, DocumentStore store)
    {
        var userId = accounts.UserOf(context.Request.Headers.Authorization);
        var database = $"projects/{project}/databases/(default)";
        var (targets, refused) = userId is null
            ? (null, Firestore.Refuse(null, [], write: false))
            : await ReadTargetsAsync(context.Request, database, $"{database}/documents/users/{userId}");
        if (refused is not null)
        {
            await refused.ExecuteAsync(context);
            return;
        }

        // Subscribed before the snapshot is taken, so no change can fall between the two; one that
        // lands during the snapshot is sent twice, which a listener treats as one more change.
        var changes = Channel.CreateUnbounded<DocumentChange>();
        Action<DocumentChange> forward = change => changes.Writer.TryWrite(change);
        store.Changed += forward;
        try
        {
            var aborted = context.RequestAborted;
            context.Response.ContentType = "application/x-ndjson";
            foreach (var target in targets!)
            {
                foreach (var document in store.List(target.Collection).Page)
                {
                    await SendAsync(context.Response, Changed(document, target.TargetId), aborted);
                }
            }

            await SendAsync(context.Response, new JsonObject
            {
                ["targetChange"] = new JsonObject
                {
                    ["targetChangeType"] = "CURRENT",
                    ["targetIds"] = new JsonArray([.. targets.Select(t => (JsonNode)t.TargetId)]),
                },
            }, aborted);

            await foreach (var change in changes.Reader.ReadAllAsync(aborted))
            {
                var parent = change.Name[..change.Name.LastIndexOf('/')];
                foreach (var target in targets.Where(t => t.Collection == parent))
                {
                    await SendAsync(context.Response, change.Document is null
                        ? new JsonObject
                        {
                            ["documentDelete"] = new JsonObject
                            {
                                ["document"] = change.Name,
                                ["removedTargetIds"] = new JsonArray(target.TargetId),
                            },
                        }
                        : Changed(change.Document, target.TargetId), aborted);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // The client closed the stream.
        }
        finally
        {
            store.Changed -= forward;
        }
    }

    /// <summary>
    /// Each request must address this database and add a query target on one collection under
    /// <paramref name="allowedParent"/>; any other parent is refused as the security rules would.
    /// </summary>
    private static async Task<(List<ListenTarget>? Targets, IResult? Refused)> ReadTargetsAsync(
        HttpRequest request, string database, string allowedParent)
    {
        JsonNode? body;
        try
        {
            body = await JsonNode.ParseAsync(request.Body);
        }
        catch (JsonException exception)
        {
            return (null, Firestore.Error(400, "INVALID_ARGUMENT", $"Invalid JSON payload received. {exception.Message}"));
        }

        var targets = new List<ListenTarget>();
        foreach (var listenRequest in body as JsonArray ?? [])
        {
            var target = listenRequest?["addTarget"];
            var query = target?["query"];
            var collectionId = query?["structuredQuery"]?["from"] is JsonArray { Count: 1 } from ? from[0]?["collectionId"]?.GetValue<string>() : null;
            var parent = query?["parent"]?.GetValue<string>();
            if (listenRequest?["database"]?.GetValue<string>() != database || target?["targetId"]?.GetValue<int>() is not int targetId
                || string.IsNullOrEmpty(collectionId) || collectionId.Contains('/') || parent is null)
            {
                return (null, Firestore.Error(400, "INVALID_ARGUMENT",
                    $"Each listen request needs database \"{database}\" and an addTarget with a targetId and a query on one collection."));
            }

            if (parent != allowedParent)
            {
                return (null, Firestore.Error(403, "PERMISSION_DENIED", "Missing or insufficient permissions."));
            }

            targets.Add(new ListenTarget(targetId, $"{parent}/{collectionId}"));
        }

        return targets.Count == 0
            ? (null, Firestore.Error(400, "INVALID_ARGUMENT", "The listen request body must be a JSON array of ListenRequests."))
            : (targets, null);
    }

    private static JsonObject Changed(StoredDocument document, int targetId) => new()
    {
        ["documentChange"] = new JsonObject
        {
            ["document"] = document.ToJson(),
            ["targetIds"] = new JsonArray(targetId),
        },
    };

    /// <summary>One response per line, flushed at once so the client sees it as it happens.</summary>
    private static async Task SendAsync(HttpResponse response, JsonObject message, CancellationToken cancellation)
    {
        await response.WriteAsync(message.ToJsonString() + "\n", cancellation);
        await response.Body.FlushAsync(cancellation);
    }
}
