/*
 * Keeps a per-user local copy of Firestore documents in one SQLite table keyed by user, collection
 * and document id, with each document's fields stored as JSON text from FirestoreCodec. Every
 * public operation takes the shared lock before using the single open connection. Every SQLite
 * failure is swallowed, so a failed write changes nothing and a failed read returns an empty list.
 * Replace swaps out a whole collection inside one transaction, Put upserts one document, and
 * Remove and Clear delete rows. The file also declares the PendingWrite record for one document
 * change.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;
using BradaVel.Backend.Firestore;

namespace BradaVel.Backend.Cache;

/// <summary>
/// Why: 로컬-퍼스트 — 사본이 마지막 세션을 견딘다.
/// 손실 방지: 쓰기가 끝난 뒤에만 캐시를 갱신한다 —
/// 서버에 닿지 못한 기록은 캐시(사본)와 섞이지 않아, 재시작 시 거짓 사본을 만들지 않는다.
/// DB 파일은 %LOCALAPPDATA%\BradaVel\cache.db(override는 테스트용).
/// </summary>
public sealed class SqliteDocumentCache : IDocumentCache, IDisposable
{
    private readonly SqliteConnection connection;

    /// <summary>
    /// One connection serves every repository, and the data sources read several collections at
    /// once; SQLite connections take one caller at a time.
    /// </summary>
    private readonly System.Threading.Lock gate = new();

    /// <summary>
    /// Without an override, the file sits under the user's local application data folder, in a
    /// BradaVel directory that is created if missing.
    /// </summary>
    public SqliteDocumentCache(string? overridePath = null)
    {
        var path = overridePath
            ?? System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "BradaVel", "cache.db");
        var directory = System.IO.Path.GetDirectoryName(path);
        // A bare file name such as "cache.db" yields an empty directory, and CreateDirectory would
        // throw on it, so this check skips it and the file is created relative to the working
        // directory.
        if (!string.IsNullOrEmpty(directory))
        {
            System.IO.Directory.CreateDirectory(directory);
        }

        connection = new SqliteConnection("Data Source=" + path);
        connection.Open();
        // The composite primary key is what lets Insert's ON CONFLICT clause upsert, and IF NOT
        // EXISTS keeps rows from earlier sessions when the cache is reopened.
        Execute(@"CREATE TABLE IF NOT EXISTS documents (
    user_id    TEXT NOT NULL,
    collection TEXT NOT NULL,
    doc_id     TEXT NOT NULL,
    fields     TEXT NOT NULL,
    PRIMARY KEY (user_id, collection, doc_id)
);");
    }

    public void Replace(string userId, string collection, IReadOnlyList<FirestoreDocument> documents)
    {
        // The lock is held across the whole transaction, so no other call on the shared connection
        // can run between the delete and the inserts.
        using var scope = gate.EnterScope();
        try
        {
            using var transaction = connection.BeginTransaction();
            using (var clear = connection.CreateCommand())
            {
                clear.Transaction = transaction;
                clear.CommandText = "DELETE FROM documents WHERE user_id = $u AND collection = $c";
                clear.Parameters.AddWithValue("$u", userId);
                clear.Parameters.AddWithValue("$c", collection);
                clear.ExecuteNonQuery();
            }

            // An empty list leaves the collection with no rows, which matches an empty server
            // result.
            foreach (var document in documents)
            {
                Insert(transaction, userId, collection, document);
            }

            // If an insert throws before this point, disposing the uncommitted transaction also
            // rolls back the delete, so the previous copy survives.
            transaction.Commit();
        }
        catch (SqliteException)
        {
            // 캐시 갱신 실패는 치명적이지 않다 — 서버가 원본이다.
        }
    }

    public void Put(string userId, string collection, FirestoreDocument document)
    {
        using var scope = gate.EnterScope();
        try
        {
            using var transaction = connection.BeginTransaction();
            Insert(transaction, userId, collection, document);
            transaction.Commit();
        }
        catch (SqliteException)
        {
        }
    }

    public void Remove(string userId, string collection, string documentId)
    {
        using var scope = gate.EnterScope();
        try
        {
            using var command = connection.CreateCommand();
            command.CommandText =
                "DELETE FROM documents WHERE user_id = $u AND collection = $c AND doc_id = $i";
            command.Parameters.AddWithValue("$u", userId);
            command.Parameters.AddWithValue("$c", collection);
            command.Parameters.AddWithValue("$i", documentId);
            command.ExecuteNonQuery();
        }
        catch (SqliteException)
        {
        }
    }

    public IReadOnlyList<FirestoreDocument> Read(string userId, string collection)
    {
        using var scope = gate.EnterScope();
        var documents = new List<FirestoreDocument>();
        try
        {
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT doc_id, fields FROM documents WHERE user_id = $u AND collection = $c";
            command.Parameters.AddWithValue("$u", userId);
            command.Parameters.AddWithValue("$c", collection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                // The fields column holds the JSON that Insert wrote through EncodeFields, so
                // DecodeFields reverses it; the cache stores no update time, hence the null.
                var node = JsonNode.Parse(reader.GetString(1));
                documents.Add(new FirestoreDocument(
                    reader.GetString(0), FirestoreCodec.DecodeFields(node), null));
            }
        }
        catch (Exception exception) when (exception is SqliteException or System.Text.Json.JsonException)
        {
            // Rows already decoded are discarded, so a read returns either the whole collection or
            // nothing.
            return Array.Empty<FirestoreDocument>();
        }

        return documents;
    }

    public void Clear(string userId)
    {
        using var scope = gate.EnterScope();
        try
        {
            using var command = connection.CreateCommand();
            command.CommandText = "DELETE FROM documents WHERE user_id = $u";
            command.Parameters.AddWithValue("$u", userId);
            command.ExecuteNonQuery();
        }
        catch (SqliteException)
        {
        }
    }

    public void Dispose()
    {
        connection.Dispose();
        // Clearing the pools drops pooled connections, so no handle on the database file remains
        // after disposal.
        SqliteConnection.ClearAllPools();
    }

    private void Insert(
        SqliteTransaction transaction, string userId, string collection, FirestoreDocument document)
    {
        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        // On a first write the row is inserted; if the same user, collection and doc_id already
        // exist, only that row's fields JSON is replaced.
        command.CommandText = @"INSERT INTO documents (user_id, collection, doc_id, fields)
VALUES ($u, $c, $i, $f)
ON CONFLICT (user_id, collection, doc_id) DO UPDATE SET fields = $f";
        command.Parameters.AddWithValue("$u", userId);
        command.Parameters.AddWithValue("$c", collection);
        command.Parameters.AddWithValue("$i", document.Id);
        command.Parameters.AddWithValue("$f", FirestoreCodec.EncodeFields(document.Fields).ToJsonString());
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Runs without the lock or a transaction because it is only called from the constructor,
    /// before the instance can be shared.
    /// </summary>
    private void Execute(string sql)
    {
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }
}

/// <summary>
/// Describes one document change addressed by user, collection and document id, with a numeric
/// Sequence; IsDelete defaults to false, so leaving it out means a field write.
/// </summary>
public sealed record PendingWrite(
    long Sequence,
    string UserId,
    string Collection,
    string DocumentId,
    IReadOnlyDictionary<string, object?> Fields,
    bool IsDelete = false);
