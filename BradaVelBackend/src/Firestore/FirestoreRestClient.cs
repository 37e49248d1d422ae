/*
 * Talks to the Firestore REST documents endpoint through HttpClient and attaches the session's ID
 * token to each request. Every public call goes through SendAsync, which turns a missing token, an
 * error status or a network or timeout exception into a FirestoreOutcome instead of throwing.
 * SendAsync hands back the response only on success. GetAsync and ListAsync parse the JSON bodies
 * with FirestoreCodec, and ListAsync follows nextPageToken until the server stops sending one. The
 * write methods send PATCH with an updateMask so that only the named fields change, and
 * SetIfUnchangedAsync adds a currentDocument precondition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BradaVel.Backend.Auth;

namespace BradaVel.Backend.Firestore;

/// <summary>
/// Why: HTTP를 직접 다루는 Firestore 클라이언트.
/// 손실 방지: 조건부 쓰기와 매핑 규약을 그대로 탄다.
/// </summary>
public sealed class FirestoreRestClient
{
    private readonly HttpClient http;
    private readonly FirebaseConfig config;
    private readonly FirebaseAuthSession session;

    public FirestoreRestClient(HttpClient http, FirebaseConfig config, FirebaseAuthSession session)
    {
        this.http = http;
        this.config = config;
        this.session = session;
    }

    public async Task<FirestoreResult<FirestoreDocument>> GetAsync(string path, CancellationToken cancellation = default)
    {
        var (response, failure) = await SendAsync(HttpMethod.Get, path, null, cancellation);
        if (failure is not null)
        {
            return new FirestoreResult<FirestoreDocument>(null, failure.Value);
        }

        using (response)
        {
            // The response is non-null here because SendAsync returns one only when failure is
            // null.
            var node = System.Text.Json.Nodes.JsonNode.Parse(await response!.Content.ReadAsStringAsync(cancellation));
            // The updateTime kept here is the value SetIfUnchangedAsync takes as its precondition,
            // while ListAsync leaves it null.
            return new FirestoreResult<FirestoreDocument>(
                new FirestoreDocument(
                    FirestoreCodec.IdFromName(node?["name"]?.GetValue<string>()),
                    FirestoreCodec.DecodeFields(node?["fields"]),
                    node?["updateTime"]?.GetValue<string>()),
                FirestoreOutcome.Ok);
        }
    }

    public Task<FirestoreResult<bool>> SetAsync(
        string path, IReadOnlyDictionary<string, object?> fields, CancellationToken cancellation = default) =>
        SetAsync(path, fields, fields.Keys.ToList(), cancellation);

    /// <summary>
    /// Why: 필드 부분 갱신(updateMask). 조건 없이 기록되게 된 필드만 남기고
    /// 선언되지 않은 필드는 건드리지 않는다.
    /// </summary>
    public async Task<FirestoreResult<bool>> SetAsync(
        string path, IReadOnlyDictionary<string, object?> fields, IReadOnlyList<string> maskPaths,
        CancellationToken cancellation = default)
    {
        // Firestore removes a masked path that has no value in the body, so listing a key in
        // maskPaths but leaving it out of fields clears that field; keys are URL-escaped, so a
        // space becomes %20.
        var query = string.Join("&", maskPaths.Select(k => "updateMask.fieldPaths=" + Uri.EscapeDataString(k)));
        var body = new System.Text.Json.Nodes.JsonObject { ["fields"] = FirestoreCodec.EncodeFields(fields) };
        var (response, failure) = await SendAsync(HttpMethod.Patch, path + "?" + query, body, cancellation);
        // Only the outcome matters for a write, so the response is released at once without
        // reading it.
        response?.Dispose();
        return failure is null ? new FirestoreResult<bool>(true, FirestoreOutcome.Ok) : new FirestoreResult<bool>(false, failure.Value);
    }

    public async Task<FirestoreResult<bool>> SetIfUnchangedAsync(
        string path, IReadOnlyDictionary<string, object?> fields, string? updateTime,
        CancellationToken cancellation = default)
    {
        var masks = string.Join("&",
            fields.Keys.Select(k => "updateMask.fieldPaths=" + Uri.EscapeDataString(k)));
        // A null updateTime allows only a create, because the document must not exist yet.
        // Otherwise the server's update time must equal the one passed in, and a mismatch returns
        // 412, which SendAsync maps to Conflict.
        var condition = updateTime is null
            ? "&currentDocument.exists=false"
            : "&currentDocument.updateTime=" + Uri.EscapeDataString(updateTime);
        var body = new System.Text.Json.Nodes.JsonObject { ["fields"] = FirestoreCodec.EncodeFields(fields) };

        var (response, failure) = await SendAsync(HttpMethod.Patch, path + "?" + masks + condition, body, cancellation);
        response?.Dispose();
        return failure is null ? new FirestoreResult<bool>(true, FirestoreOutcome.Ok) : new FirestoreResult<bool>(false, failure.Value);
    }

    public async Task<FirestoreResult<bool>> DeleteAsync(string path, CancellationToken cancellation = default)
    {
        var (response, failure) = await SendAsync(HttpMethod.Delete, path, null, cancellation);
        response?.Dispose();
        return failure is null ? new FirestoreResult<bool>(true, FirestoreOutcome.Ok) : new FirestoreResult<bool>(false, failure.Value);
    }

    public async Task<FirestoreResult<List<FirestoreDocument>>> ListAsync(
        string collectionPath, int pageSize = 300, CancellationToken cancellation = default)
    {
        var documents = new List<FirestoreDocument>();
        string? pageToken = null;
        do
        {
            // The first page sends ?pageSize=300 and later pages append &pageToken=<escaped token>
            // from the previous response.
            var query = $"?pageSize={pageSize}" + (pageToken is null ? string.Empty : "&pageToken=" + Uri.EscapeDataString(pageToken));
            var (response, failure) = await SendAsync(HttpMethod.Get, collectionPath + query, null, cancellation);
            // A 404 on any page counts as success and returns the documents gathered from earlier
            // pages, which is an empty list on the first page.
            if (failure == FirestoreOutcome.Missing)
            {
                return new FirestoreResult<List<FirestoreDocument>>(documents, FirestoreOutcome.Ok);
            }

            if (failure is not null)
            {
                return new FirestoreResult<List<FirestoreDocument>>(null, failure.Value);
            }

            using (response!)
            {
                var node = System.Text.Json.Nodes.JsonNode.Parse(await response!.Content.ReadAsStringAsync(cancellation));
                if (node?["documents"] is System.Text.Json.Nodes.JsonArray array)
                {
                    documents.AddRange(array.Select(d => new FirestoreDocument(
                        FirestoreCodec.IdFromName(d?["name"]?.GetValue<string>()),
                        FirestoreCodec.DecodeFields(d?["fields"]),
                        null)));
                }

                // A missing or empty nextPageToken ends the loop after this page.
                pageToken = node?["nextPageToken"]?.GetValue<string>();
            }
        }
        while (!string.IsNullOrEmpty(pageToken));

        return new FirestoreResult<List<FirestoreDocument>>(documents, FirestoreOutcome.Ok);
    }

    private async Task<(HttpResponseMessage? response, FirestoreOutcome? failure)> SendAsync(
        HttpMethod method, string path, System.Text.Json.Nodes.JsonNode? body, CancellationToken cancellation)
    {
        // When there is no token, no request is sent, and IsSignedIn separates a signed-in session
        // that supplied no token (PermissionDenied) from no session at all (Unauthenticated).
        var token = await session.GetIdTokenAsync(cancellation);
        if (token is null)
        {
            return (null, session.IsSignedIn ? FirestoreOutcome.PermissionDenied : FirestoreOutcome.Unauthenticated);
        }

        // The path is appended after a slash to the FirestoreDocuments base and may already carry
        // the query string that the callers built.
        using var request = new HttpRequestMessage(method, $"{config.FirestoreDocuments}/{path}");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        if (body is not null)
        {
            request.Content = new StringContent(body.ToJsonString(), System.Text.Encoding.UTF8, "application/json");
        }

        try
        {
            var response = await http.SendAsync(request, cancellation);
            if (response.IsSuccessStatusCode)
            {
                // On success the caller owns the response and must dispose it, and every public
                // method here does so.
                return (response, null);
            }

            var status = response.StatusCode;
            response.Dispose();
            // For example, 404 gives Missing, 409 or 412 give Conflict, and 429 or any 5xx such as
            // 503 give Offline, so throttling is reported like a network failure; any other code,
            // such as 400, gives Error.
            FirestoreOutcome failure = status switch
            {
                HttpStatusCode.NotFound => FirestoreOutcome.Missing,
                // Why: 412는 currentDocument 조건 불일치 — 경쟁으로 보낸 쓰기는 덮어쓰지 않고
                // 멈추는 결과(conflict용 신호).
                HttpStatusCode.Conflict or HttpStatusCode.PreconditionFailed => FirestoreOutcome.Conflict,
                HttpStatusCode.Unauthorized => FirestoreOutcome.Unauthenticated,
                HttpStatusCode.Forbidden => FirestoreOutcome.PermissionDenied,
                HttpStatusCode.TooManyRequests => FirestoreOutcome.Offline,
                _ when (int)status >= 500 => FirestoreOutcome.Offline,
                _ => FirestoreOutcome.Error
            };
            return (null, failure);
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException)
        {
            // TaskCanceledException covers both an HttpClient timeout and cancellation through the
            // caller's token, and both are reported as Offline instead of being thrown.
            return (null, FirestoreOutcome.Offline);
        }
    }
}
