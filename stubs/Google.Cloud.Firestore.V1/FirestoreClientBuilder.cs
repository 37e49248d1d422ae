// Stands in for Google.Cloud.Firestore.V1.FirestoreClientBuilder (package Google.Cloud.Firestore.V1,
// not served here): builds a client for the listen stream of the Firestore emulator named by
// FIRESTORE_EMULATOR_HOST, i.e. stubs/FirebaseStandIn.
using Grpc.Core;

namespace Google.Cloud.Firestore.V1;

/// <summary>
/// Keeps only what FirestoreListener sets: the channel credentials, whose call credentials supply
/// the bearer token. The emulator speaks plain HTTP, so any SSL part of them is not used.
/// </summary>
public sealed class FirestoreClientBuilder
{
    public ChannelCredentials? ChannelCredentials { get; set; }

    /// <summary>
    /// Fails with Unavailable when FIRESTORE_EMULATOR_HOST is unset: only the emulator's stream
    /// can be read by this replacement.
    /// </summary>
    public Task<FirestoreClient> BuildAsync(CancellationToken cancellationToken = default)
    {
        var host = Environment.GetEnvironmentVariable("FIRESTORE_EMULATOR_HOST");
        if (string.IsNullOrEmpty(host))
        {
            throw new RpcException(new Status(StatusCode.Unavailable, "FIRESTORE_EMULATOR_HOST is not set"));
        }

        var interceptors = new List<AsyncAuthInterceptor>();
        ChannelCredentials?.InternalPopulateConfiguration(new ChannelCredentialsReader(), interceptors);
        return Task.FromResult(new FirestoreClient(new Uri($"http://{host}/"), interceptors));
    }

    /// <summary>
    /// Walks the channel credentials through Grpc.Core.Api's public configurator, collecting the
    /// auth interceptors of any call credentials composed into them (the state is the list).
    /// </summary>
    private sealed class ChannelCredentialsReader : ChannelCredentialsConfiguratorBase
    {
        public override void SetInsecureCredentials(object? state)
        {
        }

        public override void SetSslCredentials(object? state, string? rootCertificates, KeyCertificatePair? keyCertificatePair, VerifyPeerCallback? verifyPeerCallback)
        {
        }

        public override void SetCompositeCredentials(object? state, ChannelCredentials channelCredentials, CallCredentials callCredentials)
        {
            channelCredentials.InternalPopulateConfiguration(this, state!);
            callCredentials.InternalPopulateConfiguration(new CallCredentialsReader(), state!);
        }
    }

    private sealed class CallCredentialsReader : CallCredentialsConfiguratorBase
    {
        public override void SetCompositeCredentials(object? state, IReadOnlyList<CallCredentials> credentials)
        {
            foreach (var credential in credentials)
            {
                credential.InternalPopulateConfiguration(this, state!);
            }
        }

        public override void SetAsyncAuthInterceptorCredentials(object? state, AsyncAuthInterceptor interceptor) =>
            ((List<AsyncAuthInterceptor>)state!).Add(interceptor);
    }
}
