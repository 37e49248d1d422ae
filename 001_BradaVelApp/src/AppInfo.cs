namespace BradaVel.App;

/// <summary>
/// The running build's version as major.minor.patch, the form the update check compares.
/// </summary>
public static class AppInfo
{
    public static string Version { get; } =
        (typeof(AppInfo).Assembly.GetName().Version ?? new System.Version(0, 0, 0)).ToString(3);
}
