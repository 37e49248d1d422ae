using Google.Api.Gax.Grpc;
using Google.Cloud.Firestore.V1;
using Grpc.Core;
using BradaVel.Backend.Auth;

namespace BradaVel.Backend.Realtime;

/// <summary>
/// Firestore's native listen stream over raw gRPC, wired to <see cref="IChangeNotifier"/>.
///
/// The stream is driven by hand on a thread-pool loop; a dropped stream is reopened after the
/// delay <see cref="ReconnectPolicy"/> gives.
/// </summary>
public sealed class FirestoreListener(
  FirebaseAuthSession session,
  FirebaseConfig config,
  Action<string>? log = null
) : IChangeNotifier, IAsyncDisposable {
  /// <summary>The per-user collections whose changes are reported.</summary>
  private static readonly string[] Watched = [
    "rides",
  ];

  /// <summary>
  /// One policy per listener, so backoff carries across reconnects until a stream delivers its
  /// snapshot.
  /// </summary>
  private readonly ReconnectPolicy policy = new();
  private CancellationTokenSource? running;
  private Task? loop;

  public event EventHandler<string>? Changed;

  /// <summary>Starts watching in the background and returns at once.</summary>
  public Task StartAsync(string userId, CancellationToken cancellation = default) {
    // Linked to the caller's token, so either the caller or StopAsync can end the loop.
    running = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
    loop = Task.Run(() => WatchForeverAsync(userId, running.Token), running.Token);
    return Task.CompletedTask;
  }

  public async Task StopAsync() {
    if (running is null) {
      return;
    }

    await running.CancelAsync();
    try {
      if (loop is not null) {
        // Waits for the loop to finish so no reconnect is left running after stop returns.
        await loop;
      }
    } catch (OperationCanceledException) {
    }

    running.Dispose();
    running = null;
  }

  public async ValueTask DisposeAsync() => await StopAsync();

  private async Task WatchForeverAsync(string userId, CancellationToken cancellation) {
    // A clean end of stream or a caught network error both fall through to the backoff delay
    // before reopening.
    while (!cancellation.IsCancellationRequested) {
      try {
        await WatchAsync(userId, cancellation);
        // A stream that ends cleanly while we are not shutting down still gets the backoff below.
      } catch (OperationCanceledException) {
        break;
      } catch (Exception ex) when (
        ex is RpcException or HttpRequestException or IOException) {
        log?.Invoke($"listen dropped: {ex.Message}");
      }

      var delay = policy.NextDelay();
      log?.Invoke($"reconnecting in {delay.TotalSeconds:F0}s");
      try {
        await Task.Delay(delay, cancellation);
      } catch (OperationCanceledException) {
        break;
      }
    }
  }

  private async Task WatchAsync(string userId, CancellationToken cancellation) {
    // Checked before building the channel, so a signed-out session fails at once and enters
    // backoff.
    var token = await session.GetIdTokenAsync(cancellation);
    if (token is null) {
      throw new RpcException(new Status(StatusCode.Unauthenticated, "no id token"));
    }

    // TLS comes from the system roots; the bearer rides along.
    var builder = new FirestoreClientBuilder {
      ChannelCredentials = ChannelCredentials.Create(
        new SslCredentials(),
        CallCredentials.FromInterceptor(async (_, metadata) => {
          // Fetched per call, so every call carries the current token.
          var fresh = await session.GetIdTokenAsync(CancellationToken.None);
          if (fresh is not null) {
            metadata.Add("Authorization", $"Bearer {fresh}");
          }
        })
      ),
    };
    // A new client is built on every reconnect, picking up the current credentials.
    var client = await builder.BuildAsync(cancellation);

    var database = $"projects/{config.ProjectId}/databases/(default)";
    using var stream = client.Listen();
    // Target ids start at 1, one per watched collection, in the order of the array.
    for (var i = 0; i < Watched.Length; i++) {
      await stream.WriteAsync(new ListenRequest {
        Database = database,
        AddTarget = new Target {
          TargetId = i + 1,
          Query = new Target.Types.QueryTarget {
            Parent = $"{database}/documents/users/{userId}",
            StructuredQuery = new Google.Cloud.Firestore.V1.StructuredQuery {
              From = { new Google.Cloud.Firestore.V1.StructuredQuery.Types.CollectionSelector {
                CollectionId = Watched[i],
              } },
            },
          },
        },
      });
    }

    await foreach (var response in stream.GetResponseStream().WithCancellation(cancellation)) {
      switch (response.ResponseTypeCase) {
        // CURRENT marks the end of the initial snapshot.
        case ListenResponse.ResponseTypeOneofCase.TargetChange:
          // Only CURRENT resets the backoff; a stream that drops before its first snapshot keeps
          // growing the delay.
          if (response.TargetChange.TargetChangeType
            == TargetChange.Types.TargetChangeType.Current) {
            // A stream that has delivered its snapshot is a healthy one; reset the backoff.
            policy.Succeeded();
          }

          break;
        case ListenResponse.ResponseTypeOneofCase.DocumentChange:
          Notify(response.DocumentChange.Document.Name);
          break;
        case ListenResponse.ResponseTypeOneofCase.DocumentDelete:
          Notify(response.DocumentDelete.Document);
          break;
        case ListenResponse.ResponseTypeOneofCase.DocumentRemove:
          Notify(response.DocumentRemove.Document);
          break;
      }
    }
  }

  private void Notify(string documentName) {
    foreach (var collection in Watched) {
      // Matches the collection as a whole path segment.
      if (documentName.Contains($"/{collection}/", StringComparison.Ordinal)) {
        // Raises at most one event per document, for the first collection that matches.
        Changed?.Invoke(this, collection);
        return;
      }
    }
  }
}
