using System.Net.Http.Json;
using System.Text.Json;

namespace BradaVel.Presentation.Settings;

/// <summary>
/// Reads the published release (<c>{"version", "downloadUrl", "notes"}</c>) from the version
/// feed; <c>BRADAVEL_UPDATE_FEED_URL</c> points it elsewhere than its default.
/// </summary>
public sealed class HttpVersionFeed(HttpClient http) : IVersionFeed
{
    /// <summary>The feed's address; the default is a placeholder until the app has a release host.</summary>
    private static Uri Address =>
        new(Environment.GetEnvironmentVariable("BRADAVEL_UPDATE_FEED_URL") is { Length: > 0 } url
            ? url
            : "https://YOUR_RELEASE_HOST/bradavel/latest.json");

    /// <summary>Offline, unreadable or incomplete feeds all give null: no prompt.</summary>
    public async Task<PublishedRelease?> LatestAsync(CancellationToken cancellation = default)
    {
        try
        {
            var feed = await http.GetFromJsonAsync<Feed>(Address, new JsonSerializerOptions(JsonSerializerDefaults.Web), cancellation);
            return feed is { Version: { } version, DownloadUrl: { } url }
                ? new PublishedRelease(version, url, feed.Notes ?? string.Empty)
                : null;
        }
        catch (Exception ex) when (ex is HttpRequestException or JsonException or NotSupportedException
            || ex is TaskCanceledException && !cancellation.IsCancellationRequested)
        {
            return null;
        }
    }

    private sealed record Feed(string? Version, string? DownloadUrl, string? Notes);
}
