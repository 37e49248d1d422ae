namespace BradaVel.Core.Data;

/// <summary>
/// The rider's tier, as a server-side purchase verifier writes it to
/// <c>users/{uid}/entitlement/current</c>. Clients only read it.
/// </summary>
public sealed record Entitlement
{
    public static Entitlement Free { get; } = new();

    public bool IsPro { get; init; }
    public string? Source { get; init; }
    public long? ExpiresAtMillis { get; init; }
}
