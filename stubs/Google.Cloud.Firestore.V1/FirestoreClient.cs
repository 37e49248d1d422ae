// Stands in for Google.Cloud.Firestore.V1.FirestoreClient and its ListenStream (package
// Google.Cloud.Firestore.V1, not served here). Reads stubs/FirebaseStandIn's listen stream: one POST
// to {database}/documents:listen with the JSON array of ListenRequests, answered with
// newline-delimited ListenResponse JSON.
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Grpc.Core;

namespace Google.Cloud.Firestore.V1;

/// <summary>Only the Listen call, the one FirestoreListener makes.</summary>
public sealed class FirestoreClient
{
    /// <summary>proto3 JSON: camelCase names, as the stand-in reads and writes them.</summary>
    internal static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    /// <summary>Shared and without a timeout, since a listen response lasts as long as the stream.</summary>
    private static readonly HttpClient Http = new() { Timeout = Timeout.InfiniteTimeSpan };

    private readonly Uri endpoint;
    private readonly IReadOnlyList<AsyncAuthInterceptor> interceptors;

    internal FirestoreClient(Uri endpoint, IReadOnlyList<AsyncAuthInterceptor> interceptors)
    {
        this.endpoint = endpoint;
        this.interceptors = interceptors;
    }

    public ListenStream Listen() => new(this);

    /// <summary>
    /// The requests written before the responses are read are sent together when reading starts;
    /// HTTP/1.1 has no way to send more once the response is streaming.
    /// </summary>
    public sealed class ListenStream : IDisposable
    {
        private readonly FirestoreClient client;
        private readonly List<ListenRequest> requests = [];
        private readonly CancellationTokenSource disposed = new();

        internal ListenStream(FirestoreClient client) => this.client = client;

        public Task WriteAsync(ListenRequest message)
        {
            requests.Add(message);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Ends when the server closes the stream; a refusal comes as an RpcException with the
        /// server's status, and a dropped connection as the HttpRequestException or IOException.
        /// </summary>
        public IAsyncEnumerable<ListenResponse> GetResponseStream() => ReadAsync();

        /// <summary>Cancels a read in progress, as disposing a gRPC call does.</summary>
        public void Dispose()
        {
            disposed.Cancel();
            disposed.Dispose();
        }

        private async IAsyncEnumerable<ListenResponse> ReadAsync([EnumeratorCancellation] CancellationToken cancellation = default)
        {
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellation, disposed.Token);
            var database = requests.FirstOrDefault()?.Database ?? string.Empty;
            using var request = new HttpRequestMessage(HttpMethod.Post, new Uri(client.endpoint, $"v1/{database}/documents:listen"))
            {
                Content = new StringContent(JsonSerializer.Serialize(requests, Json), Encoding.UTF8, "application/json"),
            };

            // The call credentials' interceptors add the headers, as they would to a gRPC call.
            var metadata = new Metadata();
            var context = new AuthInterceptorContext(client.endpoint + "google.firestore.v1.Firestore", "Listen", linked.Token);
            foreach (var interceptor in client.interceptors)
            {
                await interceptor(context, metadata);
            }

            foreach (var entry in metadata)
            {
                request.Headers.TryAddWithoutValidation(entry.Key, entry.Value);
            }

            using var response = await Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linked.Token);
            if (!response.IsSuccessStatusCode)
            {
                throw new RpcException(StatusOf(await response.Content.ReadAsStringAsync(linked.Token), response));
            }

            using var reader = new StreamReader(await response.Content.ReadAsStreamAsync(linked.Token));
            while (await reader.ReadLineAsync(linked.Token) is { } line)
            {
                if (line.Length > 0)
                {
                    yield return JsonSerializer.Deserialize<ListenResponse>(line, Json)!;
                }
            }
        }

        /// <summary>
        /// Google's error body names the canonical code (e.g. PERMISSION_DENIED), which maps onto
        /// gRPC's StatusCode by name.
        /// </summary>
        private static Status StatusOf(string body, HttpResponseMessage response)
        {
            JsonNode? error = null;
            try
            {
                error = JsonNode.Parse(body)?["error"];
            }
            catch (JsonException)
            {
            }

            var name = error?["status"]?.GetValue<string>()?.Replace("_", string.Empty);
            var code = Enum.TryParse<StatusCode>(name, ignoreCase: true, out var parsed) ? parsed : StatusCode.Unknown;
            return new Status(code, error?["message"]?.GetValue<string>() ?? $"HTTP {(int)response.StatusCode}");
        }
    }
}
