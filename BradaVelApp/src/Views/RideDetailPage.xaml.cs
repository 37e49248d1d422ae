/*
 * Shows one ride from the history and lets the rider delete it. On navigation it reads the ride id
 * from the parameter, loads the ride from the history data source, and then either shows a warning
 * or fills in the name, the kind label and the stat list. Deleting disables the button while the
 * call runs. It goes back when the delete succeeds, and otherwise re-enables the button and shows
 * an error.
 */
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using BradaVel.App.Services;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.History;

namespace BradaVel.App.Views;

/// <summary>
/// One ride from the history (navigation parameter: its id): its numbers, and deleting it.
/// </summary>
public sealed partial class RideDetailPage : Page
{
    private string? rideId;

    public RideDetailPage()
    {
        InitializeComponent();
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        rideId = e.Parameter as string;
        var source = Get<IHistoryDataSource>();
        // A missing or non-string parameter skips the load and ends in the same warning as a ride
        // the source returns as null.
        var ride = rideId is null ? null : await source.LoadAsync(rideId);
        // The spinner is hidden on both paths, so a failed load is not left spinning behind the
        // warning.
        LoadingRing.IsActive = false;
        LoadingRing.Visibility = Visibility.Collapsed;

        if (ride is null)
        {
            ShowStatus(InfoBarSeverity.Warning, "Could not load this ride.");
            return;
        }

        RideName.Text = ride.Name;
        KindText.Text = RideKind.Label(ride);
        // The same stats the history row summarises, here in full.
        StatList.ItemsSource = RideMetrics.StatItems(ride, source.Profile?.Units ?? Units.Metric)
            .Select(stat => $"{stat.Value} {stat.Label}").ToList();
        // Delete is enabled only here, after a ride has loaded.
        DeleteButton.IsEnabled = true;
    }

    private async void OnDelete(object sender, RoutedEventArgs e)
    {
        if (rideId is null)
        {
            return;
        }

        // Disabling the button during the await keeps a second click from sending a second delete
        // for the same id; only a failure turns it back on.
        DeleteButton.IsEnabled = false;
        if (await Get<IHistoryDataSource>().DeleteAsync(rideId))
        {
            Get<INavigationService>().GoBack();
            return;
        }

        DeleteButton.IsEnabled = true;
        ShowStatus(InfoBarSeverity.Error, "Could not delete this ride.");
    }

    private void OnBack(object sender, RoutedEventArgs e) => Get<INavigationService>().GoBack();

    private void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }

    /// <summary>
    /// GetService returns null for an unregistered type, so the forced cast then fails at the first
    /// use of the result.
    /// </summary>
    private static T Get<T>() => (T)App.Services.GetService(typeof(T))!;
}
