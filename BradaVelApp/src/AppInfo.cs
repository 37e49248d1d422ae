namespace BradaVel.App;

/// <summary>
/// The running build's version as major.minor.patch, the form the update check compares.
/// </summary>
public static class AppInfo
{
    private static readonly System.Version AssemblyVersion = typeof(AppInfo).Assembly.GetName().Version ?? new System.Version(0, 0, 0);

    public static string Version { get; } = AssemblyVersion.ToString(3);

    /// <summary>The stamp the profile records for this client: the version, and the assembly's fourth part as the build.</summary>
    public static Core.Data.ClientBuild ClientBuild { get; } =
        new(Version, System.Math.Max(AssemblyVersion.Revision, 0).ToString(System.Globalization.CultureInfo.InvariantCulture));
}
