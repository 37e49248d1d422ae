using System;
using System.Linq;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Windows.Graphics;
using BradaVel.App.Views;
using BradaVel.Presentation.Shell;
using BradaVel.Presentation.Settings;

namespace BradaVel.App;

public sealed partial class MainWindow : Window
{
    private readonly IWindowPlacementStore placements;
    /// <summary>
    /// Stays at its default if restoring fails before loading, and is then saved on close unless
    /// the window moves.
    /// </summary>
    private WindowPlacement restored = new();

    public MainWindow()
    {
        this.InitializeComponent();

        placements = (IWindowPlacementStore)App.Services.GetService(typeof(IWindowPlacementStore))!;
        // A failed restore is logged and skipped, so the window still opens, just without the
        // saved placement.
        try { RestorePlacement(); } catch (Exception ex) { App.Log("RestorePlacement", ex); }
        // Subscribed only after the restore, so the restore's own move and maximize never reach
        // the handler.
        AppWindow.Changed += OnWindowChanged;
        // Saves the tracked restored bounds, not the live ones, so closing while maximized keeps
        // the earlier size.
        Closed += (_, _) => SavePlacement();

        Root.Children.Add(BuildContent());

        // Apply the saved theme before the first page is painted.
        SettingsPage.ApplyTheme(
            ((ISettingsStore)App.Services.GetService(typeof(ISettingsStore))!).Load().Theme, this);
    }

    private void RestorePlacement()
    {
        // Clamp into the work area of a monitor that still exists, or a
        // reattached monitor leaves the window off screen with no way to
        // reach it.
        var screens = WinRtList.Snapshot(DisplayArea.FindAll())
            .Select(d => new ScreenArea(d.WorkArea.X, d.WorkArea.Y, d.WorkArea.Width, d.WorkArea.Height))
            .ToList();

        // Primary screen first so a fresh window lands somewhere visible.
        var primary = DisplayArea.Primary;
        var primaryArea = new ScreenArea(primary.WorkArea.X, primary.WorkArea.Y,
            primary.WorkArea.Width, primary.WorkArea.Height);
        // Remove does nothing when no equal entry exists; the insert puts the primary first either
        // way.
        screens.Remove(primaryArea);
        screens.Insert(0, primaryArea);

        restored = placements.Load().ClampTo(screens);

        AppWindow.MoveAndResize(new RectInt32(restored.X, restored.Y, restored.Width, restored.Height));
        // Maximize runs after the move, so leaving the maximized state returns to the clamped
        // bounds.
        if (restored.IsMaximized && AppWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.Maximize();
        }
    }

    private void OnWindowChanged(AppWindow sender, AppWindowChangedEventArgs args)
    {
        // A minimized window's off-screen position and size are never the ones it returns to.
        if (!args.DidPositionChange && !args.DidSizeChange
            || sender.Presenter is OverlappedPresenter { State: OverlappedPresenterState.Minimized })
        {
            return;
        }

        // Remember the size the window returns to, and skip the maximized
        // state itself: a window opens where the user last left a restored
        // one, and stays maximized too if that is where they closed it.
        restored = sender.Presenter is OverlappedPresenter p
            && p.State == OverlappedPresenterState.Maximized
            ? restored with { IsMaximized = true }
            : new WindowPlacement
            {
                X = sender.Position.X,
                Y = sender.Position.Y,
                Width = sender.Size.Width,
                Height = sender.Size.Height,
                IsMaximized = false,
                HasPosition = true,
            };
    }

    private void SavePlacement() => placements.Save(restored);

    /// <summary>
    /// Any exception from the ShellPage constructor, including its XAML load and first navigation,
    /// lands here.
    /// </summary>
    private static UIElement BuildContent()
    {
        try
        {
            return new ShellPage();
        }
        catch (Exception ex)
        {
            // Instead of a blank window, show what the failure looks like
            // from here so it can be reported.
            return Report(ex);
        }
    }

    private static UIElement Report(Exception ex)
    {
        var text = new System.Text.StringBuilder();
        text.AppendLine("The shell failed to load.").AppendLine();
        text.AppendLine($"OS {Environment.OSVersion}").AppendLine();

        text.AppendLine("RESOURCE PROBE");
        foreach (var key in new[]
        {
            "AppTitle", "AppTitle3Semibold", "AppSubheadline", "AppBody", "AppCaption",
            "AppCaptionSemibold", "AppMetricValue", "AppMetricValueSize",
            "AppSurfaceBrush", "AppSurfaceElevatedBrush", "AppOnSurfaceBrush",
            "AppOnSurfaceMutedBrush", "AppOutlineBrush"
        })
        {
            // Left-aligns each key in 24 columns. The longest key, AppSurfaceElevatedBrush, has 23
            // characters, so the results line up.
            text.AppendLine($"  {key,-24} {Probe(key)}");
        }

        text.AppendLine().AppendLine("MERGED DICTIONARIES");
        var root = Microsoft.UI.Xaml.Application.Current.Resources;
        text.AppendLine($"  merged count: {root.MergedDictionaries.Count}");
        for (var i = 0; i < root.MergedDictionaries.Count; i++)
        {
            var merged = root.MergedDictionaries[i];
            text.AppendLine(
                $"  [{i}] source={merged.Source?.ToString() ?? "(inline)"} " +
                $"keys={merged.Count} themeDicts={merged.ThemeDictionaries.Count}");
        }

        text.AppendLine().AppendLine("EXCEPTION").AppendLine(ex.ToString());

        return new Microsoft.UI.Xaml.Controls.ScrollViewer
        {
            Padding = new Microsoft.UI.Xaml.Thickness(24),
            Content = new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = text.ToString(),
                TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap,
                FontFamily = new Microsoft.UI.Xaml.Media.FontFamily("Consolas"),
                FontSize = 12,
            },
        };
    }

    /// <summary>
    /// Checks the root, then each top-level merged dictionary and its theme dictionaries; the first
    /// hit wins. Nested merged dictionaries are not searched, so a key defined only there reads
    /// MISSING.
    /// </summary>
    private static string Probe(string key)
    {
        var res = Microsoft.UI.Xaml.Application.Current.Resources;

        if (res.TryGetValue(key, out var inRoot))
        {
            return "OK  (root)          " + inRoot?.GetType().Name;
        }

        foreach (var merged in res.MergedDictionaries)
        {
            if (merged.TryGetValue(key, out var inMerged))
            {
                return "OK  (merged)        " + inMerged?.GetType().Name;
            }

            foreach (var entry in merged.ThemeDictionaries)
            {
                if (entry.Value is ResourceDictionary themeDict && themeDict.TryGetValue(key, out var inTheme))
                {
                    return $"OK  (theme:{entry.Key})  {inTheme?.GetType().Name}";
                }
            }
        }

        return "MISSING";
    }
}
