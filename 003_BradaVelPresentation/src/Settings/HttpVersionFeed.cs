namespace BradaVel.Presentation.Settings;

/// <summary>Reads the published release from the version feed.</summary>
public sealed class HttpVersionFeed(HttpClient http) : IVersionFeed
{
    public Task<PublishedRelease?> LatestAsync(CancellationToken cancellation = default) => throw new NotImplementedException();
}
