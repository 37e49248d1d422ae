// Stands in for the app's version feed (the published release the update check reads): the
// release it answers is built from the stand-in's own configuration (Release:Version,
// Release:Notes), by default its own assembly version.
using System.Reflection;

namespace FirebaseStandIn;

public static class VersionFeed
{
    public const string Path = "/bradavel/latest.json";

    public static void MapVersionFeed(this WebApplication app) => app.MapGet(Path, (HttpRequest request) =>
    {
        var version = app.Configuration["Release:Version"]
            ?? Assembly.GetExecutingAssembly().GetName().Version!.ToString(3);
        return Results.Json(new
        {
            version,
            downloadUrl = $"{request.Scheme}://{request.Host}/downloads/BradaVel-{version}.zip",
            notes = app.Configuration["Release:Notes"] ?? $"BradaVel {version}",
        });
    });
}
