using System.Collections.Generic;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using BradaVel.App.Services;
using BradaVel.Core.Data;
using BradaVel.Presentation.Library;
using BradaVel.Presentation.NextWorkouts;
using BradaVel.Presentation.Riding;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

/// <summary>
/// The workout library: the catalog and the rider's saved workouts, to ride now, choose as the next
/// ride, save or delete. A locked Pro workout can only be looked at.
/// </summary>
public sealed partial class LibraryPage : Page
{
    private LibraryViewModel? model;

    /// <summary>The card behind each list item, in the list's order; null for a section header.</summary>
    private List<LibraryCard?> rows = [];

    /// <summary>What the last Next ride replaced, so Undo can put it back.</summary>
    private NextWorkout? displaced;

    public LibraryPage()
    {
        InitializeComponent();
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        var profile = ((ISettingsStore)App.Services.GetService(typeof(ISettingsStore))!).Load().CachedProfile ?? new UserProfile();
        model = new LibraryViewModel((ILibraryDataSource)App.Services.GetService(typeof(ILibraryDataSource))!, profile.FtpWatts);
        await model.LoadAsync();
        LoadingRing.IsActive = false;
        LoadingRing.Visibility = Visibility.Collapsed;
        Render();
    }

    private void Render()
    {
        if (model is null)
        {
            return;
        }

        var items = new List<object>();
        rows = [];
        foreach (var section in model.Sections)
        {
            // A header is an item too, so the selected index picks straight out of rows; it takes no clicks.
            items.Add(new ListViewItem { Content = section.Title, FontWeight = FontWeights.SemiBold, IsHitTestVisible = false, IsTabStop = false });
            rows.Add(null);
            foreach (var card in section.Cards)
            {
                items.Add($"{card.Name} · {card.Summary} {card.Badge}".TrimEnd());
                rows.Add(card);
            }
        }

        CardList.ItemsSource = items;
        StatusBar.IsOpen = false;
        if (model.Status.Length > 0)
        {
            ShowStatus(model.Sections.Count == 0 ? InfoBarSeverity.Warning : InfoBarSeverity.Informational, model.Status);
        }

        UpdateButtons();
    }

    private LibraryCard? Selected => CardList.SelectedIndex >= 0 ? rows[CardList.SelectedIndex] : null;

    private void OnCardSelected(object sender, SelectionChangedEventArgs e) => UpdateButtons();

    /// <summary>A locked card can be neither ridden, chosen nor saved; only a saved one can be deleted.</summary>
    private void UpdateButtons()
    {
        var card = Selected;
        RideButton.IsEnabled = NextButton.IsEnabled = card is { IsLocked: false };
        SaveButton.IsEnabled = card is { IsLocked: false, IsSaved: false };
        DeleteButton.IsEnabled = card is { IsSaved: true };
    }

    private void OnRide(object sender, RoutedEventArgs e)
    {
        if (Selected is { } card && model?.WorkoutFor(card.Id) is { } workout)
        {
            Navigation.Navigate(typeof(RidePage), new RideRequest(workout));
        }
    }

    private async void OnNext(object sender, RoutedEventArgs e)
    {
        if (Selected is not { } card || model?.WorkoutFor(card.Id) is not { } workout)
        {
            return;
        }

        var (written, replaced) = await NextWorkouts.QueueReplacingAsync(new NextWorkout(workout.Id, workout.Name, workout));
        if (!written)
        {
            ShowStatus(InfoBarSeverity.Warning, "Could not choose that workout for your next ride.");
            return;
        }

        displaced = replaced;
        NextBar.Message = new NextWorkoutToast(workout.Name, replaced).Message;
        NextBar.IsOpen = true;
    }

    private async void OnUndo(object sender, RoutedEventArgs e)
    {
        NextBar.IsOpen = false;
        if (!await NextWorkouts.RestoreAsync(displaced))
        {
            ShowStatus(InfoBarSeverity.Warning, "Could not put back your earlier next ride.");
        }
    }

    private async void OnSave(object sender, RoutedEventArgs e)
    {
        if (Selected is { } card && model is not null)
        {
            await model.SaveAsync(card.Id);
            Render();
        }
    }

    private async void OnDelete(object sender, RoutedEventArgs e)
    {
        if (Selected is { } card && model is not null)
        {
            await model.DeleteAsync(card.Id);
            Render();
        }
    }

    private void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }

    private static INavigationService Navigation => (INavigationService)App.Services.GetService(typeof(INavigationService))!;

    private static INextWorkoutStore NextWorkouts => (INextWorkoutStore)App.Services.GetService(typeof(INextWorkoutStore))!;
}
