namespace BradaVel.Tests.Support;

/// <summary>Passes requests to the stand-in until <see cref="Down"/> cuts the network.</summary>
public sealed class Network() : DelegatingHandler(new SocketsHttpHandler())
{
    public bool Down { get; set; }

    /// <summary>Runs as each request leaves, before it reaches the network.</summary>
    public Action<HttpRequestMessage>? Sending { get; set; }

    /// <summary>A network that is down from the start.</summary>
    public static Network Unreachable() => new() { Down = true };

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellation)
    {
        Sending?.Invoke(request);
        return Down ? throw new HttpRequestException("network down") : base.SendAsync(request, cancellation);
    }
}
