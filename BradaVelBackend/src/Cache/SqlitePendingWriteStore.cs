/*
 * Keeps Firestore writes that could not be sent in a local SQLite file, one row per set or delete,
 * numbered by an autoincrementing sequence so they can be read back in the order they arrived. The
 * constructor opens one connection that serves every call until Dispose, and it creates or
 * upgrades the table first. Each enqueue method returns the new row's sequence. Pending lists one
 * user's rows in sequence order, Remove drops a single row by that sequence, and Clear drops all
 * of a user's rows.
 */
namespace BradaVel.Backend.Cache;

using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;
using BradaVel.Backend.Firestore;

/// <summary>SQLite-backed queue of writes that failed to reach Firestore, in arrival order.</summary>
public sealed class SqlitePendingWriteStore : IPendingWriteStore, IDisposable
{
    private readonly SqliteConnection connection;

    public SqlitePendingWriteStore(string? overridePath = null)
    {
        var path = overridePath
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BradaVel", "pending-writes.db");
        // A bare file name such as "pending.db" has an empty directory part, so nothing is created
        // for it.
        var directory = Path.GetDirectoryName(path);
        if (directory is not null && directory.Length > 0)
        {
            Directory.CreateDirectory(directory);
        }

        this.connection = new SqliteConnection("Data Source=" + path);
        this.connection.Open();
        using var command = this.connection.CreateCommand();
        command.CommandText = @"CREATE TABLE IF NOT EXISTS pending_writes (
    sequence   INTEGER PRIMARY KEY AUTOINCREMENT,
    user_id    TEXT NOT NULL,
    collection TEXT NOT NULL,
    doc_id     TEXT NOT NULL,
    fields     TEXT NOT NULL
);";
        command.ExecuteNonQuery();
        // Tables made before the op column existed lack it; adding it with default 'set' makes
        // their old rows read as sets. On later runs the column is already there, so SQLite throws
        // and the error is ignored.
        try
        {
            using var migrate = this.connection.CreateCommand();
            migrate.CommandText = "ALTER TABLE pending_writes ADD COLUMN op TEXT NOT NULL DEFAULT 'set'";
            migrate.ExecuteNonQuery();
        }
        catch (SqliteException)
        {
            // The column already exists from an earlier run.
        }
    }

    public long EnqueueDelete(string userId, string collection, string documentId)
    {
        using var command = this.connection.CreateCommand();
        // Fields are NOT NULL, so a delete stores an empty JSON object. The same command returns
        // the new rowid, which is the sequence.
        command.CommandText = @"INSERT INTO pending_writes (user_id, collection, doc_id, fields, op)
VALUES ($u, $c, $i, '{}', 'delete');
SELECT last_insert_rowid();";
        command.Parameters.AddWithValue("$u", userId);
        command.Parameters.AddWithValue("$c", collection);
        command.Parameters.AddWithValue("$i", documentId);
        return (long)command.ExecuteScalar()!;
    }

    public long Enqueue(string userId, string collection, string documentId,
        IReadOnlyDictionary<string, object?> fields)
    {
        using var command = this.connection.CreateCommand();
        // Op is left out here, so the row takes the default 'set'.
        command.CommandText = @"INSERT INTO pending_writes (user_id, collection, doc_id, fields)
VALUES ($u, $c, $i, $f);
SELECT last_insert_rowid();";
        command.Parameters.AddWithValue("$u", userId);
        command.Parameters.AddWithValue("$c", collection);
        command.Parameters.AddWithValue("$i", documentId);
        command.Parameters.AddWithValue("$f", FirestoreCodec.EncodeFields(fields).ToJsonString());
        return (long)command.ExecuteScalar()!;
    }

    public IReadOnlyList<PendingWrite> Pending(string userId, string? collection = null)
    {
        var pending = new List<PendingWrite>();
        try
        {
            using var command = this.connection.CreateCommand();
            // The collection filter is added only when one is given.
            command.CommandText = "SELECT sequence, collection, doc_id, fields, op FROM pending_writes WHERE user_id = $u"
                + (collection is null ? string.Empty : " AND collection = $c") + " ORDER BY sequence";
            command.Parameters.AddWithValue("$u", userId);
            if (collection is not null)
            {
                command.Parameters.AddWithValue("$c", collection);
            }

            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var encoded = JsonNode.Parse(reader.GetString(3));
                // Any op other than "delete" is read back as a set.
                pending.Add(new PendingWrite(
                    reader.GetInt64(0),
                    userId,
                    reader.GetString(1),
                    reader.GetString(2),
                    FirestoreCodec.DecodeFields(encoded),
                    reader.GetString(4) == "delete"));
            }
        }
        catch (Exception exception) when (exception is SqliteException or System.Text.Json.JsonException)
        {
            // A SQLite or JSON error stops the read and returns the rows gathered so far, possibly
            // none, instead of throwing.
            return pending;
        }
        return pending;
    }

    public void Remove(long sequence)
    {
        using var command = this.connection.CreateCommand();
        command.CommandText = "DELETE FROM pending_writes WHERE sequence = $s";
        command.Parameters.AddWithValue("$s", sequence);
        command.ExecuteNonQuery();
    }

    public void Clear(string userId)
    {
        using var command = this.connection.CreateCommand();
        command.CommandText = "DELETE FROM pending_writes WHERE user_id = $u";
        command.Parameters.AddWithValue("$u", userId);
        command.ExecuteNonQuery();
    }

    public void Dispose()
    {
        this.connection.Dispose();
        // Clearing the pools also closes pooled connections that Dispose alone would leave open.
        SqliteConnection.ClearAllPools();
    }
}
