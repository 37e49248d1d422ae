// Stands in for Cloud Firestore's storage: documents by full name, their revisions, the
// preconditions on writes, and the change feed the listen stream reads.
using System.Globalization;
using System.Text.Json.Nodes;

namespace FirebaseStandIn;

/// <summary>
/// A Firestore error as the REST API reports it: the HTTP code, the canonical status name and a
/// message.
/// </summary>
public sealed record FirestoreError(int Code, string Status, string Message);

/// <summary>One stored document; <see cref="Fields"/> holds the typed-value JSON as written.</summary>
public sealed record StoredDocument(string Name, JsonObject Fields, DateTime CreateTime, DateTime UpdateTime)
{
    /// <summary>The REST document resource: name, fields, createTime, updateTime.</summary>
    public JsonObject ToJson() => new()
    {
        ["name"] = Name,
        ["fields"] = Fields.DeepClone(),
        ["createTime"] = Timestamp(CreateTime),
        ["updateTime"] = Timestamp(UpdateTime),
    };

    /// <summary>RFC 3339 in UTC with microseconds, as Firestore writes its timestamps.</summary>
    public static string Timestamp(DateTime time) =>
        time.ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff'Z'", CultureInfo.InvariantCulture);
}

/// <summary>A write or delete of one document; <see cref="Document"/> is null for a delete.</summary>
public sealed record DocumentChange(string Name, StoredDocument? Document);

/// <summary>
/// The documents of every project, in memory and keyed by full name
/// (<c>projects/{p}/databases/(default)/documents/{path}</c>). Tests that need what only a server
/// writes (bundled catalogs, entitlements) call <see cref="Patch"/> directly, as the Admin SDK
/// would, since the REST API refuses those writes to clients.
/// </summary>
public sealed class DocumentStore
{
    private readonly Lock gate = new();
    private readonly SortedDictionary<string, StoredDocument> documents = new(StringComparer.Ordinal);
    private DateTime lastTime;

    /// <summary>
    /// Raised for every write and delete while the store is locked, so handlers see changes in
    /// commit order; handlers must not block.
    /// </summary>
    public event Action<DocumentChange>? Changed;

    public StoredDocument? Get(string name)
    {
        lock (gate)
        {
            return documents.GetValueOrDefault(name);
        }
    }

    /// <summary>
    /// The documents directly in a collection, ordered by id, starting after
    /// <paramref name="after"/> (a document name) and at most <paramref name="pageSize"/> of them
    /// when it is positive; <c>more</c> says whether any are left after the page.
    /// </summary>
    public (List<StoredDocument> Page, bool More) List(string collection, int pageSize = 0, string? after = null)
    {
        var prefix = collection + "/";
        var page = new List<StoredDocument>();
        lock (gate)
        {
            foreach (var (name, document) in documents)
            {
                if (!name.StartsWith(prefix, StringComparison.Ordinal) || name.IndexOf('/', prefix.Length) >= 0
                    || (after is not null && string.CompareOrdinal(name, after) <= 0))
                {
                    continue;
                }

                if (pageSize > 0 && page.Count == pageSize)
                {
                    return (page, true);
                }

                page.Add(document);
            }
        }

        return (page, false);
    }

    /// <summary>
    /// Firestore's PATCH: with a mask, only the masked field paths change (a masked path missing
    /// from <paramref name="fields"/> is deleted); without one, the fields are replaced whole. The
    /// document is created when missing. <paramref name="exists"/> and
    /// <paramref name="updateTime"/> are the currentDocument preconditions.
    /// </summary>
    public (StoredDocument? Document, FirestoreError? Error) Patch(
        string name, JsonObject fields, IReadOnlyList<string>? mask = null, bool? exists = null, DateTime? updateTime = null)
    {
        lock (gate)
        {
            var current = documents.GetValueOrDefault(name);
            if (exists == false && current is not null)
            {
                return (null, new FirestoreError(409, "ALREADY_EXISTS", $"Document already exists: {name}"));
            }

            if (exists == true && current is null)
            {
                return (null, new FirestoreError(404, "NOT_FOUND", $"No document to update: {name}"));
            }

            if (updateTime is not null && current?.UpdateTime != updateTime)
            {
                return (null, new FirestoreError(412, "FAILED_PRECONDITION",
                    $"The stored version ({(current is null ? "none" : StoredDocument.Timestamp(current.UpdateTime))}) does not match the required base version ({StoredDocument.Timestamp(updateTime.Value)})."));
            }

            JsonObject written;
            if (mask is null)
            {
                written = (JsonObject)fields.DeepClone();
            }
            else
            {
                written = (JsonObject?)current?.Fields.DeepClone() ?? [];
                foreach (var path in mask)
                {
                    ApplyPath(written, fields, path.Split('.'));
                }
            }

            var now = NextTime();
            var document = new StoredDocument(name, written, current?.CreateTime ?? now, now);
            documents[name] = document;
            Changed?.Invoke(new DocumentChange(name, document));
            return (document, null);
        }
    }

    /// <summary>Deleting a missing document succeeds, as in Firestore, and reports no change.</summary>
    public void Delete(string name)
    {
        lock (gate)
        {
            if (documents.Remove(name))
            {
                Changed?.Invoke(new DocumentChange(name, null));
            }
        }
    }

    /// <summary>
    /// Copies one dotted field path from the source fields into the target, through nested
    /// mapValues, or removes it from the target when the source has no value there.
    /// </summary>
    private static void ApplyPath(JsonObject target, JsonObject? source, string[] segments)
    {
        for (var i = 0; i < segments.Length - 1; i++)
        {
            source = MapFields(source?[segments[i]]);
            var next = MapFields(target[segments[i]]);
            if (next is null)
            {
                if (source is null)
                {
                    return;
                }

                next = [];
                target[segments[i]] = new JsonObject { ["mapValue"] = new JsonObject { ["fields"] = next } };
            }

            target = next;
        }

        if (source?[segments[^1]] is JsonNode value)
        {
            target[segments[^1]] = value.DeepClone();
        }
        else
        {
            target.Remove(segments[^1]);
        }
    }

    /// <summary>
    /// The fields of a mapValue (an empty map is sent without any, so they are added), or null
    /// for a value that is not a map.
    /// </summary>
    private static JsonObject? MapFields(JsonNode? value)
    {
        if ((value as JsonObject)?["mapValue"] is not JsonObject map)
        {
            return null;
        }

        if (map["fields"] is not JsonObject fields)
        {
            fields = [];
            map["fields"] = fields;
        }

        return fields;
    }

    /// <summary>
    /// Microsecond precision like Firestore's, and strictly increasing, so that every write gets
    /// an updateTime no earlier write had.
    /// </summary>
    private DateTime NextTime()
    {
        var now = DateTime.UtcNow;
        now = now.AddTicks(-(now.Ticks % 10));
        lastTime = now > lastTime ? now : lastTime.AddTicks(10);
        return lastTime;
    }
}
