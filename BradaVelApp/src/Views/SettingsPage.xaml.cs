/*
 * Loads the user's profile through the repository, falling back to the profile cached in the
 * settings store, and builds a SettingsViewModel around it. Fill then copies the model's ranges
 * and values into the controls. Each control's change handler writes back to the model and
 * refreshes the derived labels. The model is handed SaveProfile, which chains saves so they run
 * one after another, and each save's result is shown in the status bar. The loading flag must be
 * set while Fill writes the controls, so that those writes are not taken for user edits. The page
 * also shows, copies and clears the diagnostics log, applies the theme, signs out and navigates
 * back.
 */
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using BradaVel.App.Services;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

public sealed partial class SettingsPage : Page
{
    /// <summary>
    /// Stays null until LoadAsync builds it, and stays null for good if neither a loaded nor a
    /// cached profile exists; every handler, Fill and RefreshLabels return early while it is null.
    /// </summary>
    SettingsViewModel? model;

    // Filling the controls raises the same events a user does; while this is
    // set the handlers ignore them.
    bool loading;

    public SettingsPage()
    {
        InitializeComponent();

        RenderDiagnostics();
        // A constructor cannot await, so the load is started and left running; the controls stay
        // unfilled and inert until it sets the model.
        LoadAsync();
    }

    async Task LoadAsync()
    {
        var repository = (Backend.Repositories.UserProfileRepository)App.Services.GetService(typeof(Backend.Repositories.UserProfileRepository))!;
        var appSettings = (ISettingsStore)App.Services.GetService(typeof(ISettingsStore))!;

        var loaded = await repository.LoadAsync();
        var cachedProfile = appSettings.Load().CachedProfile;

        // With no fresh profile and no cached one there is nothing to edit, so the page keeps a
        // null model and only shows the warning.
        if (!loaded.Succeeded && cachedProfile is null)
        {
            ShowStatus(InfoBarSeverity.Warning, "Could not load your profile. Settings will open once you are back online.");
            return;
        }

        // Either the load failed but a cached profile exists, or the repository itself answered
        // from its cache; both mean the shown values may be stale.
        if (!loaded.Succeeded || loaded.Value.Freshness == Backend.Repositories.Freshness.Cached)
        {
            ShowStatus(InfoBarSeverity.Informational, "Showing your last known settings — changes will sync when you are back online.");
        }

        // The early return above guarantees that cachedProfile is non-null whenever the load
        // failed, which the null-forgiving operator relies on.
        model = new(loaded.Value?.Value ?? cachedProfile!, appSettings, SaveProfile, AppInfo.Version);
        Fill();
    }

    /// <summary>
    /// The last save queued. Each save waits for it, so the saves reach the account in the order
    /// they were made and the last change wins.
    /// </summary>
    Task saves = Task.CompletedTask;

    /// <summary>
    /// Each call replaces saves with a task that awaits the one before, so edits A, B and C form
    /// the chain C after B after A.
    /// </summary>
    void SaveProfile(Core.Data.UserProfile profile) => saves = SaveAfterAsync(saves, profile);

    /// <summary>
    /// A failure in this save's own SaveProfileAsync stays in the task it returns, where the next
    /// save's WhenAny absorbs it.
    /// </summary>
    async Task SaveAfterAsync(Task previous, Core.Data.UserProfile profile)
    {
        // WhenAny waits without rethrowing, so a save that threw does not stop the ones after it.
        await Task.WhenAny(previous);
        await SaveProfileAsync(profile);
    }

    async Task SaveProfileAsync(Core.Data.UserProfile profile)
    {
        var repository = (Backend.Repositories.UserProfileRepository)App.Services.GetService(typeof(Backend.Repositories.UserProfileRepository))!;
        var result = await repository.SaveSettingsAsync(profile);

        if (!result.Succeeded)
        {
            // An Offline outcome gets the milder informational severity, because the change was
            // kept locally; any other failure is a warning.
            ShowStatus(
                result.Outcome == Backend.Firestore.FirestoreOutcome.Offline
                    ? InfoBarSeverity.Informational
                    : InfoBarSeverity.Warning,
                result.Outcome == Backend.Firestore.FirestoreOutcome.Offline
                    ? "Saved on this PC. It will sync when you are back online."
                    : "Could not save that change to your account.");
        }
        else
        {
            // A successful save also dismisses any earlier notice, including the stale-settings
            // notice from loading.
            StatusBar.IsOpen = false;
        }
    }

    /// <summary>
    /// Shared by the load and save paths, so the latest message replaces whatever was showing.
    /// </summary>
    void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }

    void Fill()
    {
        if (model is null) return;

        loading = true;

        // Each box's Minimum and Maximum come from the view model's static ranges and are set
        // before its value.
        FtpBox.Minimum = SettingsViewModel.FtpRange.Min;
        FtpBox.Maximum = SettingsViewModel.FtpRange.Max;
        FtpBox.Value = model.FtpWatts;

        WeightBox.Minimum = SettingsViewModel.WeightRange.Min;
        WeightBox.Maximum = SettingsViewModel.WeightRange.Max;
        WeightBox.Value = model.WeightKg;

        MaxHrBox.Minimum = SettingsViewModel.MaxHrRange.Min;
        MaxHrBox.Maximum = SettingsViewModel.MaxHrRange.Max;
        MaxHrBox.Value = model.MaxHr;

        SmoothingSlider.Minimum = SettingsViewModel.SmoothingRange.Min;
        SmoothingSlider.Maximum = SettingsViewModel.SmoothingRange.Max;
        SmoothingSlider.Value = model.PowerSmoothingSeconds;

        DifficultySlider.Minimum = SettingsViewModel.DifficultyRange.Min;
        DifficultySlider.Maximum = SettingsViewModel.DifficultyRange.Max;
        DifficultySlider.Value = model.TrainerDifficultyPercent;

        // The same cast is used in reverse in OnThemeChanged, so the combo box items must be in
        // the same order as the ThemeMode values.
        ThemeBox.SelectedIndex = (int)model.Theme;
        ImperialToggle.IsOn = model.UseImperial;
        PercentToggle.IsOn = model.DisplayTargetsAsPercent;
        TestRidesToggle.IsOn = model.ShowTestRides;

        VersionText.Text = $"BradaVel {model.AppVersion}";
        PrivacyLink.NavigateUri = new(model.PrivacyPolicyUrl);
        TermsLink.NavigateUri = new(model.TermsOfUseUrl);

        loading = false;
        // The labels are refreshed once, after every control holds its value.
        RefreshLabels();
    }

    void RefreshLabels()
    {
        if (model is null) return;

        WattsPerKilo.Text = model.WattsPerKilo;
        SmoothingHeader.Text = $"Power averaging · {model.SmoothingLabel}";
        DifficultyHeader.Text = $"Trainer difficulty · {model.DifficultyLabel}";
    }

    // NumberBox reports NaN when its text is cleared.
    bool Skip(double value) => loading || model is null || double.IsNaN(value);

    void OnFtpChanged(NumberBox sender, NumberBoxValueChangedEventArgs args)
    {
        if (Skip(args.NewValue)) return;

        // The cast truncates, so 250.7 becomes 250.
        model!.FtpWatts = (int)args.NewValue;
        // Writing the model's stored value back corrects the box when that value differs from what
        // was typed; the resulting event sees the same value again.
        sender.Value = model.FtpWatts;
        RefreshLabels();
    }

    void OnWeightChanged(NumberBox sender, NumberBoxValueChangedEventArgs args)
    {
        if (Skip(args.NewValue)) return;

        model!.WeightKg = (int)args.NewValue;
        sender.Value = model.WeightKg;
        RefreshLabels();
    }

    void OnMaxHrChanged(NumberBox sender, NumberBoxValueChangedEventArgs args)
    {
        if (Skip(args.NewValue)) return;

        model!.MaxHr = (int)args.NewValue;
        sender.Value = model.MaxHr;
    }

    void OnSmoothingChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
    {
        if (Skip(e.NewValue)) return;

        // The slider value is truncated to whole seconds before it reaches the model.
        model!.PowerSmoothingSeconds = (int)e.NewValue;
        RefreshLabels();
    }

    void OnDifficultyChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
    {
        if (Skip(e.NewValue)) return;

        model!.TrainerDifficultyPercent = (int)e.NewValue;
        RefreshLabels();
    }

    void OnThemeChanged(object sender, SelectionChangedEventArgs e)
    {
        if (loading || model is null) return;

        model.Theme = (ThemeMode)ThemeBox.SelectedIndex;
        // The chosen theme is applied to the current window at once rather than waiting for a
        // restart.
        ApplyTheme(model.Theme);
    }

    void OnTestRidesToggled(object sender, RoutedEventArgs e)
    {
        if (!loading && model is not null) model.ShowTestRides = TestRidesToggle.IsOn;
    }

    void OnImperialToggled(object sender, RoutedEventArgs e)
    {
        if (!loading && model is not null) model.UseImperial = ImperialToggle.IsOn;
    }

    void OnPercentToggled(object sender, RoutedEventArgs e)
    {
        if (!loading && model is not null) model.DisplayTargetsAsPercent = PercentToggle.IsOn;
    }

    /// <param name="window">The window being built, which App.Window does not name until its constructor returns.</param>
    internal static void ApplyTheme(ThemeMode theme, Window? window = null)
    {
        // If neither the given window nor App.Window has FrameworkElement content, no theme is
        // applied.
        if ((window ?? App.Window)?.Content is FrameworkElement root)
        {
            // Any mode other than Light or Dark follows the system setting.
            root.RequestedTheme = theme switch
            {
                ThemeMode.Light => ElementTheme.Light,
                ThemeMode.Dark => ElementTheme.Dark,
                _ => ElementTheme.Default,
            };
        }
    }

    void RenderDiagnostics()
    {
        var log = (Presentation.Settings.DiagnosticsLog)App.Services.GetService(typeof(Presentation.Settings.DiagnosticsLog))!;

        // The summary text and both buttons are enabled or disabled according to whether the log
        // file exists.
        DiagnosticsSummary.Text = log.Exists
            ? "Something went wrong at some point. If you report it, paste this in."
            : "Nothing has gone wrong on this machine.";
        DiagnosticsPath.Text = log.FilePath;
        CopyDiagnosticsButton.IsEnabled = log.Exists;
        ClearDiagnosticsButton.IsEnabled = log.Exists;
    }

    void OnCopyDiagnostics(object sender, RoutedEventArgs e)
    {
        var log = (Presentation.Settings.DiagnosticsLog)App.Services.GetService(typeof(Presentation.Settings.DiagnosticsLog))!;
        var text = log.Read();

        // When the log is empty, the clipboard and the summary are left unchanged.
        if (text.Length == 0) return;

        var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
        package.SetText(text);
        Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(package);

        // This text stays until RenderDiagnostics runs again.
        DiagnosticsSummary.Text = "Copied.";
    }

    void OnClearDiagnostics(object sender, RoutedEventArgs e)
    {
        ((Presentation.Settings.DiagnosticsLog)App.Services.GetService(typeof(Presentation.Settings.DiagnosticsLog))!).Clear();
        // Re-rendering re-reads the log, so the summary, path and buttons reflect its cleared
        // state.
        RenderDiagnostics();
    }

    /// <summary>ShellPage routes back to LoginPage when the session changes.</summary>
    void OnSignOut(object sender, RoutedEventArgs e) =>
        ((Backend.Auth.FirebaseAuthSession)App.Services.GetService(typeof(Backend.Auth.FirebaseAuthSession))!).SignOut();

    /// <summary>
    /// Leaving by this route does not wait for any queued saves, which keep running in the saves
    /// chain.
    /// </summary>
    void OnBack(object sender, RoutedEventArgs e) => ((INavigationService)App.Services.GetService(typeof(INavigationService))!).GoBack();
}
