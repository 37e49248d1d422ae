using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using BradaVel.App.Services;
using BradaVel.Core.Data;
using BradaVel.Core.Plan;
using BradaVel.Core.Training;
using BradaVel.Presentation.Plan;
using BradaVel.Presentation.Riding;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

/// <summary>
/// The active plan's sessions: skip one or undo a mark, ride a due one, or abandon the plan; with
/// no plan, the way to the plan wizard.
/// </summary>
public sealed partial class PlanPage : Page
{
    /// <summary>The rider's local days, as the plan builder and the coach date their sessions.</summary>
    private static readonly TrainingCalendar Calendar = new(TimeZoneInfo.Local, DayOfWeek.Monday);

    private TrainingPlan? plan;

    public PlanPage()
    {
        InitializeComponent();
    }

    /// <summary>A plan's sessions as text lines, for the pages that preview a plan not yet saved.</summary>
    internal static IReadOnlyList<string> Lines(TrainingPlan plan) =>
        PlanRow.Of(plan, DateTimeOffset.UtcNow, Calendar).Select(Line).ToList();

    private static string Line(PlanRow row) => $"{row.When} · {row.Name} · {row.Summary}";

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        await LoadAsync();
    }

    /// <summary>Loaded again after every change, so the rows show what is stored.</summary>
    private async Task LoadAsync()
    {
        // The targets come back in watts at the rider's FTP as this PC knows it.
        var ftp = (Get<ISettingsStore>().Load().CachedProfile ?? new UserProfile()).FtpWatts;
        var (loaded, outcome) = await Get<IPlanDataSource>().LoadAsync(ftp);
        LoadingRing.IsActive = false;
        LoadingRing.Visibility = Visibility.Collapsed;
        StatusBar.IsOpen = false;
        plan = loaded;
        NoPlanPanel.Visibility = Visibility.Collapsed;
        PlanPanel.Visibility = Visibility.Collapsed;

        if (outcome is PlanLoadOutcome.Offline or PlanLoadOutcome.SignedOut or PlanLoadOutcome.Error)
        {
            ShowStatus(InfoBarSeverity.Warning, outcome switch
            {
                PlanLoadOutcome.Offline => "You are offline and no plan is saved on this PC yet.",
                PlanLoadOutcome.SignedOut => "Your session has ended. Sign in again to see your plan.",
                _ => "Could not load your plan.",
            });
            return;
        }

        if (outcome == PlanLoadOutcome.OkFromCache)
        {
            ShowStatus(InfoBarSeverity.Informational, "Showing the plan saved on this PC.");
        }

        if (loaded is null)
        {
            NoPlanPanel.Visibility = Visibility.Visible;
            return;
        }

        PlanName.Text = loaded.Name;
        Rows.Children.Clear();
        foreach (var row in PlanRow.Of(loaded, DateTimeOffset.UtcNow, Calendar))
        {
            Rows.Children.Add(RowPanel(loaded, row));
        }
        PlanPanel.Visibility = Visibility.Visible;
    }

    /// <summary>One session: its line, its badges, its action and, while it is due, a way to ride it.</summary>
    private StackPanel RowPanel(TrainingPlan loaded, PlanRow row)
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        panel.Children.Add(new TextBlock { Text = Line(row), VerticalAlignment = VerticalAlignment.Center });
        foreach (var badge in new[] { row.StateLabel, row.IsNext ? "Next" : string.Empty }.Where(b => b.Length > 0))
        {
            panel.Children.Add(new TextBlock { Text = badge, FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center });
        }

        var action = new Button { Content = row.ActionLabel };
        action.Click += async (_, _) => await MarkAsync(loaded.Id, row);
        panel.Children.Add(action);

        if (row.State == PlanRowState.Due)
        {
            var ride = new Button { Content = "Ride" };
            // The plan and the session travel with the ride, so the saved ride completes the session.
            ride.Click += (_, _) => Get<INavigationService>().Navigate(typeof(RidePage), new RideRequest(
                loaded.ScheduledWorkouts.First(s => s.Id == row.Id).Workout, new RidePlanContext(loaded.Id, row.Id)));
            panel.Children.Add(ride);
        }

        return panel;
    }

    /// <summary>The button does what it says: "Undo" clears a skip or a ride, "Skip" marks a skip.</summary>
    private async Task MarkAsync(string planId, PlanRow row)
    {
        var source = Get<IPlanDataSource>();
        var changed = row.ActionLabel == "Undo"
            ? await source.RedoAsync(planId, row.Id)
            : await source.MarkSkippedAsync(planId, row.Id);
        if (!changed)
        {
            ShowStatus(InfoBarSeverity.Warning, "Could not change that session. Check your connection and try again.");
            return;
        }

        await LoadAsync();
    }

    private async void OnAbandon(object sender, RoutedEventArgs e)
    {
        AbandonFlyout.Hide();
        if (plan is null)
        {
            return;
        }

        if (!await Get<IPlanDataSource>().AbandonAsync(plan.Id))
        {
            ShowStatus(InfoBarSeverity.Warning, "Could not abandon the plan. Check your connection and try again.");
            return;
        }

        await LoadAsync();
    }

    private void OnBuildPlan(object sender, RoutedEventArgs e) =>
        Get<INavigationService>().Navigate(typeof(PlanWizardPage));

    private void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }

    private static T Get<T>() => (T)App.Services.GetService(typeof(T))!;
}
