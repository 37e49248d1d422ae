namespace BradaVel.Core.Data;

/// <summary>The platforms that stamp their build under <c>clients</c> in the profile.</summary>
public enum ClientPlatform
{
    Windows,
}

public static class ClientPlatforms
{
    public static string ToWire(this ClientPlatform platform) => platform switch
    {
        ClientPlatform.Windows => "windows",
        _ => throw new ArgumentOutOfRangeException(nameof(platform)),
    };
}

/// <summary>One client's version and build, recorded so the server can tell which clients a rider uses.</summary>
public sealed record ClientBuild(string Version, string Build)
{
    public IReadOnlyDictionary<string, object?> ToDocument() => new Dictionary<string, object?>
    {
        ["version"] = Version,
        ["build"] = Build,
    };

    internal static ClientBuild? FromDocument(object? value) =>
        value is IReadOnlyDictionary<string, object?> fields
        && FirestoreValue.String(FirestoreValue.Get(fields, "version")) is { } version
        && FirestoreValue.String(FirestoreValue.Get(fields, "build")) is { } build
            ? new ClientBuild(version, build)
            : null;
}
