namespace BradaVel.Backend.Realtime;

/// <summary>
/// Exponential backoff for the listener: 1s, 2s, 4s, ... up to a ceiling.
/// </summary>
public sealed class ReconnectPolicy(
  TimeSpan? first = null,
  TimeSpan? ceiling = null
) {
  private readonly TimeSpan first = first ?? TimeSpan.FromSeconds(1);
  private readonly TimeSpan ceiling = ceiling ?? TimeSpan.FromMinutes(1);

  public int Failures { get; private set; }

  public TimeSpan NextDelay() {
    // The doubling is done in double: 2^Failures as an int overflows at Failures == 31.
    var exponent = Math.Min(Failures, 20);
    var candidate = first.TotalMilliseconds * Math.Pow(2, exponent);
    Failures++;

    // With the defaults: 1s, 2s, 4s, 8s, 16s, 32s, then 64s is capped to 60s from the seventh call
    // on.
    return candidate >= ceiling.TotalMilliseconds ? ceiling : TimeSpan.FromMilliseconds(candidate);
  }

  /// <summary>Resets the backoff after the stream has delivered.</summary>
  public void Succeeded() => Failures = 0;
}
