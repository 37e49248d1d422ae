/*
 * Fetches the latest PublishedRelease asynchronously, and the result may be null.
 */
namespace BradaVel.Presentation.Settings;

public interface IVersionFeed
{
    Task<PublishedRelease?> LatestAsync(CancellationToken cancellation = default);
}
