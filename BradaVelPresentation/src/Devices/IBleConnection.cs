namespace BradaVel.Presentation.Devices;

/// <summary>
/// Disposing closes the link; after Dropped, dispose this instance rather than reusing it.
/// </summary>
public interface IBleConnection : IAsyncDisposable
{
    string DeviceId { get; }
    string? Name { get; }
    /// <summary>A live connection vanished; callers dispose and reconnect.</summary>
    event EventHandler? Dropped;
    Task<IReadOnlyList<string>> ServicesAsync(CancellationToken cancellation = default);
    /// <summary>False when the characteristic is absent or the peer refuses the subscription.</summary>
    Task<bool> SubscribeAsync(string serviceId, string characteristicId, Action<byte[]> onValue, CancellationToken cancellation = default);
    /// <summary>
    /// withResponse picks an acknowledged write over a write without response.
    /// </summary>
    Task<bool> WriteAsync(string serviceId, string characteristicId, byte[] value, bool withResponse, CancellationToken cancellation = default);
    /// <summary>Null when this platform build cannot read it, which is a result rather than a failure.</summary>
    Task<int?> ReadRssiAsync(CancellationToken cancellation = default);
}
