namespace BradaVel.Presentation.Settings;

/// <summary>
/// Decides whether the feed has something worth showing: newer than the
/// running build, and not one the rider already dismissed. It holds no network
/// and no presentation code, so the whole decision is plain unit-testable .NET.
/// </summary>
/// <param name="feed">Where the published version comes from.</param>
/// <param name="dismissed">Which prompt the rider has already closed.</param>
public sealed class UpdateCheck(IVersionFeed feed, IDismissedUpdateStore dismissed)
{
    /// <summary>
    /// Versions are compared as exactly three numeric parts; a feed or build string with two or
    /// four parts is unreadable and never prompts.
    /// </summary>
    private const int Parts = 3;

    /// <summary>The release worth prompting for, or null when there isn't one.</summary>
    public PublishedRelease? Available { get; private set; }

    /// <summary>Re-check; safe to call more than once, each call re-deciding.</summary>
    public async Task CheckAsync(string runningVersion, CancellationToken cancellation = default)
    {
        // Cleared before the await so a re-check that ends early, offline or on an old build,
        // never leaves a stale prompt showing.
        Available = null;
        PublishedRelease? latest = await feed.LatestAsync(cancellation);
        if (!latest.HasValue)
        {
            return; // offline, not configured, or the feed read nothing
        }

        PublishedRelease release = latest.Value;
        if (!IsNewer(release.Version, runningVersion))
        {
            return; // same build, or the installed one is ahead of the feed
        }
        // Exact string match, so dismissing "1.4.0" does not hide "v1.4.0" or any later release.
        if (dismissed.Dismissed == release.Version)
        {
            return; // the rider said "Not now" for exactly this one
        }

        Available = release;
    }

    /// <summary>Close the prompt; the same version will not ask again.</summary>
    public void Dismiss()
    {
        // Records only the version actually on offer; calling Dismiss with nothing available
        // changes no stored value.
        if (Available is { } release)
        {
            dismissed.Dismissed = release.Version;
        }
        Available = null;
    }

    /// <summary>
    /// True when <paramref name="published"/> names a genuinely newer version than
    /// <paramref name="running"/>. Compares the parsed parts, never the strings —
    /// "1.10.0" is newer than "1.9.0".
    /// </summary>
    public static bool IsNewer(string published, string running)
    {
        int[]? feedVersion = Parse(published);
        int[]? installedVersion = Parse(running);
        if (feedVersion is null || installedVersion is null)
        {
            return false; // never prompt off a version we couldn't read
        }

        // The first differing part decides: "2.0.0" against "1.9.9" stops at part 0. Equal in
        // every part means not newer.
        for (int part = 0; part < Parts; part += 1)
        {
            if (feedVersion[part] != installedVersion[part])
            {
                return feedVersion[part] > installedVersion[part];
            }
        }
        return false;
    }

    private static int[]? Parse(string version)
    {
        // Only leading "v" characters are stripped, so "v1.2.3" parses as 1, 2, 3, while
        // "1.2.3-beta" fails on its third part.
        string[] pieces = version.Trim().TrimStart('v').Split('.');
        if (pieces.Length != Parts)
        {
            return null;
        }

        int[] numbers = new int[Parts];
        for (int part = 0; part < Parts; part += 1)
        {
            // Negative parts are rejected even though int.TryParse accepts a minus sign.
            if (!int.TryParse(pieces[part], out int number) || number < 0)
            {
                return null;
            }
            numbers[part] = number;
        }
        return numbers;
    }
}
