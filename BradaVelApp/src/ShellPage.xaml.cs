using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using BradaVel.App.Services;
using BradaVel.App.Views;

namespace BradaVel.App;

/// <summary>
/// NavigationView plus the frame it drives.
/// </summary>
public sealed partial class ShellPage : Page
{
    private readonly IAuthState auth;
    private readonly INavigationService navigation;

    public ShellPage()
    {
        this.InitializeComponent();

        auth = (IAuthState)App.Services.GetService(typeof(IAuthState))!;
        navigation = (INavigationService)App.Services.GetService(typeof(INavigationService))!;

        navigation.Attach(ContentFrame);

        auth.Changed += (_, _) => RouteToRoot();
        RouteToRoot();
        _ = CheckForUpdateAsync();
    }

    private void RouteToRoot()
    {
        var wanted = auth.IsSignedIn ? typeof(HomePage) : typeof(LoginPage);
        // Skipping navigation to the page already shown keeps a repeated Changed from stacking a
        // second instance.
        if (ContentFrame.Content?.GetType() != wanted)
        {
            ContentFrame.Navigate(wanted);
        }

        // Always cleared, so Back cannot return from home to login or the reverse.
        ContentFrame.BackStack.Clear();
    }

    /// <summary>
    /// The built-in settings item has no tag, so it is told apart by IsSettingsInvoked.
    /// </summary>
    private void OnItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        var page = args.IsSettingsInvoked ? typeof(SettingsPage) : (args.InvokedItemContainer?.Tag as string) switch
        {
            "settings" => typeof(SettingsPage),
            "home" => typeof(HomePage),
            "plan" => typeof(PlanPage),
            "history" => typeof(HistoryPage),
            "courses" => typeof(CoursesPage),
            "books" => typeof(LibraryPage),
            "devices" => typeof(DevicesPage),
            _ => null,
        };
        if (page is not null && ContentFrame.Content?.GetType() != page)
        {
            navigation.Navigate(page);
        }
    }

    /// <summary>The launch check, kept so the bar's close can record the dismissal.</summary>
    private Presentation.Settings.UpdateCheck? updates;

    /// <summary>
    /// Checks once after launch. Offline, nothing newer or a dismissed release leaves the bar
    /// closed.
    /// </summary>
    private async Task CheckForUpdateAsync()
    {
        updates = new Presentation.Settings.UpdateCheck(
            (Presentation.Settings.IVersionFeed)App.Services.GetService(typeof(Presentation.Settings.IVersionFeed))!,
            (Presentation.Settings.IDismissedUpdateStore)App.Services.GetService(typeof(Presentation.Settings.IDismissedUpdateStore))!);
        await updates.CheckAsync(AppInfo.Version);
        if (updates.Available is { } release)
        {
            UpdateBar.Title = $"BradaVel {release.Version} is available";
            UpdateBar.Message = release.Notes;
            UpdateLink.NavigateUri = new Uri(release.DownloadUrl);
            UpdateBar.IsOpen = true;
        }
    }

    /// <summary>The same release is not offered again once closed.</summary>
    private void OnUpdateDismissed(InfoBar sender, object args) => updates?.Dismiss();

    /// <summary>The hidden debug menu has no item; Ctrl+Shift+D opens it.</summary>
    private void OnDebugInvoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        args.Handled = true;
        navigation.Navigate(typeof(DebugPage));
    }
}
