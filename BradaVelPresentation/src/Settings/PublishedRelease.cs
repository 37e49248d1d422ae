/*
 * Carries a release's version, download URL and notes as one value.
 */
namespace BradaVel.Presentation.Settings;

public readonly record struct PublishedRelease(string Version, string DownloadUrl, string Notes);
