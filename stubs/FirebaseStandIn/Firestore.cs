// Stands in for the Cloud Firestore REST document API (documents get, patch, delete and list) at
// the paths Firebase's Firestore emulator serves it under (FIRESTORE_EMULATOR_HOST), enforcing the
// app's security rules from the request.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;

namespace FirebaseStandIn;

internal static class Firestore
{
    private const string DocumentsRoute = "/v1/projects/{project}/databases/(default)/documents/{**path}";

    /// <summary>The collections only a server writes; clients may only read them.</summary>
    private static readonly string[] Catalogs = ["bundledWorkouts", "bundledCourses"];

    public static void MapFirestore(this WebApplication app)
    {
        app.MapGet(DocumentsRoute, Get);
        app.MapMethods(DocumentsRoute, [HttpMethods.Patch], PatchAsync);
        app.MapDelete(DocumentsRoute, Delete);
    }

    /// <summary>The error body Google APIs send: <c>{"error":{"code","message","status"}}</c>.</summary>
    public static IResult Error(FirestoreError error) =>
        Results.Json(new { error = new { code = error.Code, message = error.Message, status = error.Status } }, statusCode: error.Code);

    public static IResult Error(int code, string status, string message) => Error(new FirestoreError(code, status, message));

    /// <summary>
    /// The app's security rules: a signed-in user reads and writes only under
    /// <c>users/{own uid}</c>, except its <c>entitlement</c>, which only a server writes; the
    /// bundled catalogs are readable by any signed-in user; everything else is denied.
    /// </summary>
    public static IResult? Refuse(string? userId, string[] segments, bool write)
    {
        if (userId is null)
        {
            return Error(401, "UNAUTHENTICATED",
                "Request had invalid authentication credentials. Expected OAuth 2 access token, login cookie or other valid authentication credential.");
        }

        var allowed = segments[0] == "users"
            ? segments.Length >= 2 && segments[1] == userId && !(write && segments.Length >= 3 && segments[2] == "entitlement")
            : !write && Catalogs.Contains(segments[0]);
        return allowed ? null : Error(403, "PERMISSION_DENIED", "Missing or insufficient permissions.");
    }

    /// <summary>An even number of segments names a document, an odd one a collection to list.</summary>
    private static IResult Get(string project, string path, HttpRequest request, Accounts accounts, DocumentStore store)
    {
        var segments = path.Split('/');
        if ((Invalid(segments) ?? Refuse(accounts.UserOf(request.Headers.Authorization), segments, write: false)) is IResult refused)
        {
            return refused;
        }

        var name = Name(project, path);
        if (segments.Length % 2 == 0)
        {
            var document = store.Get(name);
            return document is null
                ? Error(404, "NOT_FOUND", $"Document \"{name}\" not found.")
                : Results.Json(document.ToJson());
        }

        // The page token is the name of the last document sent, so the next page starts after it.
        string? after = null;
        if (!string.IsNullOrEmpty(request.Query["pageToken"]))
        {
            try
            {
                after = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(request.Query["pageToken"].ToString()));
            }
            catch (FormatException)
            {
                return Error(400, "INVALID_ARGUMENT", "Invalid page token.");
            }
        }

        _ = int.TryParse(request.Query["pageSize"], out var pageSize);
        var (page, more) = store.List(name, pageSize, after);
        // An empty collection lists as an empty object, with no documents array.
        var body = new JsonObject();
        if (page.Count > 0)
        {
            body["documents"] = new JsonArray([.. page.Select(d => d.ToJson())]);
        }

        if (more)
        {
            body["nextPageToken"] = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(page[^1].Name));
        }

        return Results.Json(body);
    }

    /// <summary>
    /// Reads the repeated <c>updateMask.fieldPaths</c> and the <c>currentDocument.exists</c> /
    /// <c>currentDocument.updateTime</c> preconditions from the query; no mask replaces the whole
    /// document.
    /// </summary>
    private static async Task<IResult> PatchAsync(string project, string path, HttpRequest request, Accounts accounts, DocumentStore store)
    {
        var segments = path.Split('/');
        if ((Invalid(segments) ?? Refuse(accounts.UserOf(request.Headers.Authorization), segments, write: true)) is IResult refused)
        {
            return refused;
        }

        if (segments.Length % 2 == 1)
        {
            return Error(400, "INVALID_ARGUMENT", $"Document name \"{Name(project, path)}\" has odd number of segments.");
        }

        var query = request.Query;
        bool? exists = null;
        if (!string.IsNullOrEmpty(query["currentDocument.exists"]))
        {
            if (!bool.TryParse(query["currentDocument.exists"], out var value))
            {
                return Error(400, "INVALID_ARGUMENT", "Invalid value for currentDocument.exists.");
            }

            exists = value;
        }

        DateTime? updateTime = null;
        if (!string.IsNullOrEmpty(query["currentDocument.updateTime"]))
        {
            if (!DateTimeOffset.TryParse(query["currentDocument.updateTime"], System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var value))
            {
                return Error(400, "INVALID_ARGUMENT", "Invalid value for currentDocument.updateTime.");
            }

            updateTime = value.UtcDateTime;
        }

        JsonNode? body;
        try
        {
            body = await JsonNode.ParseAsync(request.Body);
        }
        catch (JsonException exception)
        {
            return Error(400, "INVALID_ARGUMENT", $"Invalid JSON payload received. {exception.Message}");
        }

        if (body is not JsonObject document || document["fields"] is not (null or JsonObject))
        {
            return Error(400, "INVALID_ARGUMENT", "Invalid JSON payload received. Expected a document with a fields object.");
        }

        var mask = query.ContainsKey("updateMask.fieldPaths") ? query["updateMask.fieldPaths"].Select(p => p!).ToList() : null;
        var (written, error) = store.Patch(Name(project, path), document["fields"] as JsonObject ?? [], mask, exists, updateTime);
        return error is not null ? Error(error) : Results.Json(written!.ToJson());
    }

    private static IResult Delete(string project, string path, HttpRequest request, Accounts accounts, DocumentStore store)
    {
        var segments = path.Split('/');
        if ((Invalid(segments) ?? Refuse(accounts.UserOf(request.Headers.Authorization), segments, write: true)) is IResult refused)
        {
            return refused;
        }

        if (segments.Length % 2 == 1)
        {
            return Error(400, "INVALID_ARGUMENT", $"Document name \"{Name(project, path)}\" has odd number of segments.");
        }

        store.Delete(Name(project, path));
        return Results.Json(new JsonObject());
    }

    private static IResult? Invalid(string[] segments) =>
        segments.Any(s => s.Length == 0) ? Error(400, "INVALID_ARGUMENT", "Resource name has an empty segment.") : null;

    private static string Name(string project, string path) => $"projects/{project}/databases/(default)/documents/{path}";
}
