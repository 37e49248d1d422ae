/*
 * Builds a training plan from four answers and lets the rider save or discard it. The page holds a
 * PlanWizardViewModel made with the IPlanBuilder service, and the combo boxes and number boxes
 * push each change into it. Every PropertyChanged from the model redraws the whole page from the
 * model's state, so the handlers only write and Render only reads. A saved plan offers a button
 * that opens PlanPage.
 */
using System;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using BradaVel.App.Services;
using BradaVel.Core.Plan;
using BradaVel.Presentation.Plan;

namespace BradaVel.App.Views;

/// <summary>
/// The plan wizard: goal, intensity, weeks and days a week; the coach builds a plan, the rider sees
/// it and saves or discards it.
/// </summary>
public sealed partial class PlanWizardPage : Page
{
    /// <summary>
    /// The combo items are projected from these arrays in the same order, so a selected index maps
    /// straight back to its enum value.
    /// </summary>
    private static readonly PlanGoal[] Goals = Enum.GetValues<PlanGoal>();
    private static readonly PlanIntensity[] Intensities = Enum.GetValues<PlanIntensity>();

    /// <summary>
    /// A field initializer runs before the constructor body, so the model's defaults are ready to
    /// seed the boxes below.
    /// </summary>
    private readonly PlanWizardViewModel model = new((IPlanBuilder)App.Services.GetService(typeof(IPlanBuilder))!);

    public PlanWizardPage()
    {
        InitializeComponent();
        GoalBox.ItemsSource = Goals.Select(goal => goal.Label()).ToList();
        IntensityBox.ItemsSource = Intensities.Select(intensity => intensity.Label()).ToList();
        GoalBox.SelectedIndex = Array.IndexOf(Goals, model.Goal);
        IntensityBox.SelectedIndex = Array.IndexOf(Intensities, model.Intensity);
        // The box limits are the view model's own constants, so the spin range matches the
        // wizard's range.
        WeeksBox.Minimum = PlanWizardViewModel.MinWeeks;
        WeeksBox.Maximum = PlanWizardViewModel.MaxWeeks;
        WeeksBox.Value = model.Weeks;
        DaysBox.Minimum = PlanWizardViewModel.MinDaysPerWeek;
        DaysBox.Maximum = PlanWizardViewModel.MaxDaysPerWeek;
        DaysBox.Value = model.DaysPerWeek;
        // The view model drops a shown proposal when an answer changes, so every change renders.
        model.PropertyChanged += (_, _) => Render();
        // Render is subscribed only after the boxes are seeded, so the starting state is drawn
        // once here by hand.
        Render();
    }

    private void Render()
    {
        SummaryText.Text = model.Summary;
        GenerateButton.IsEnabled = model.CanGenerate;
        SaveButton.IsEnabled = model.CanSave;
        DiscardButton.IsEnabled = model.CanSave;
        // The ring spins for both slow steps, building and saving.
        BusyRing.IsActive = model.State is PlanWizardState.Generating or PlanWizardState.Saving;
        ProposedPanel.Visibility = model.Proposed is null ? Visibility.Collapsed : Visibility.Visible;
        ProposedSummary.Text = model.ProposedSummary;
        // PlanPage.Lines dates each session from the current time on its Monday-start local
        // calendar.
        ProposedList.ItemsSource = model.Proposed is { } plan ? PlanPage.Lines(plan) : null;
        OpenPlanButton.Visibility = model.State == PlanWizardState.Saved ? Visibility.Visible : Visibility.Collapsed;

        // A status outside a build or a save tells of a failure or a dropped proposal.
        StatusBar.Severity = model.State switch
        {
            PlanWizardState.Saved => InfoBarSeverity.Success,
            PlanWizardState.Generating or PlanWizardState.Saving => InfoBarSeverity.Informational,
            _ => InfoBarSeverity.Warning,
        };
        StatusBar.Message = model.Status;
        // An empty status closes the bar instead of showing a blank message.
        StatusBar.IsOpen = model.Status.Length > 0;
    }

    private void OnGoalChanged(object sender, SelectionChangedEventArgs e)
    {
        if (GoalBox.SelectedIndex >= 0)
        {
            model.Goal = Goals[GoalBox.SelectedIndex];
        }
    }

    private void OnIntensityChanged(object sender, SelectionChangedEventArgs e)
    {
        if (IntensityBox.SelectedIndex >= 0)
        {
            model.Intensity = Intensities[IntensityBox.SelectedIndex];
        }
    }

    // NaN while the box is empty: nothing is asked for until a number is typed.
    private void OnWeeksChanged(NumberBox sender, NumberBoxValueChangedEventArgs args)
    {
        if (!double.IsNaN(sender.Value))
        {
            // The cast truncates, so a typed 4.7 becomes 4 weeks.
            model.SetWeeks((int)sender.Value);
        }
    }

    private void OnDaysChanged(NumberBox sender, NumberBoxValueChangedEventArgs args)
    {
        if (!double.IsNaN(sender.Value))
        {
            model.SetDaysPerWeek((int)sender.Value);
        }
    }

    private async void OnGenerate(object sender, RoutedEventArgs e) => await model.GenerateAsync();

    private async void OnSave(object sender, RoutedEventArgs e) => await model.SaveAsync();

    private void OnDiscard(object sender, RoutedEventArgs e) => model.Discard();

    /// <summary>
    /// Once the plan is saved, this opens the plan page, which loads it as stored.
    /// </summary>
    private void OnOpenPlan(object sender, RoutedEventArgs e) =>
        ((INavigationService)App.Services.GetService(typeof(INavigationService))!).Navigate(typeof(PlanPage));
}
