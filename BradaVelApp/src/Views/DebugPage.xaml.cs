/*
 * Lists the debug view model's scenarios as text lines, shows the selected one's expected outcome,
 * and opens RidePage with the scenario found by the selected row's Id.
 */
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using BradaVel.App.Services;
using BradaVel.Core.Data;
using BradaVel.Presentation.Debug;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

/// <summary>
/// The hidden menu (the shell's Ctrl+Shift+D): scripted rides that each show one behaviour of the
/// ride and the trainer, ridden on the simulated trainer.
/// </summary>
public sealed partial class DebugPage : Page
{
    /// <summary>
    /// The FTP is read through a lambda, so it comes from the cached profile (or a default profile)
    /// whenever the model calls it, not once here.
    /// </summary>
    private readonly DebugViewModel model = new(() =>
        (((ISettingsStore)App.Services.GetService(typeof(ISettingsStore))!).Load().CachedProfile ?? new UserProfile()).FtpWatts);

    public DebugPage()
    {
        InitializeComponent();
        model.Load();
        // Rows and list items share one order, so SelectedIndex indexes model.Rows directly.
        ScenarioList.ItemsSource = model.Rows.Select(row => $"{row.Name} · {row.Length} — {row.Description}").ToList();
    }

    private void OnScenarioSelected(object sender, SelectionChangedEventArgs e)
    {
        RideButton.IsEnabled = ScenarioList.SelectedIndex >= 0;
        Expectation.Text = ScenarioList.SelectedIndex >= 0 ? model.Rows[ScenarioList.SelectedIndex].Expectation : string.Empty;
    }

    private void OnRide(object sender, RoutedEventArgs e)
    {
        // A row whose Id Find does not resolve leaves the page where it is.
        if (ScenarioList.SelectedIndex >= 0 && model.Find(model.Rows[ScenarioList.SelectedIndex].Id) is { } scenario)
        {
            ((INavigationService)App.Services.GetService(typeof(INavigationService))!).Navigate(typeof(RidePage), scenario);
        }
    }
}
