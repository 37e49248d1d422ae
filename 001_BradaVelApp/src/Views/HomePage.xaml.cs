using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using BradaVel.App.Services;
using BradaVel.Backend.Realtime;
using BradaVel.Backend.Repositories;
using BradaVel.Core.Data;
using BradaVel.Core.Training;
using BradaVel.Presentation.Home;
using BradaVel.Presentation.NextWorkouts;
using BradaVel.Presentation.Riding;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

/// <summary>
/// The signed-in root: today's workout or recap, then the week and the rider's form, as text.
/// </summary>
public sealed partial class HomePage : Page
{
    /// <summary>What the Ride button opens; null while there is nothing to start.</summary>
    private RideRequest? start;

    public HomePage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        Get<IChangeNotifier>().Changed += OnRemoteChange;
        _ = LoadAsync(askForNumbers: e.NavigationMode != NavigationMode.Back);
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        Get<IChangeNotifier>().Changed -= OnRemoteChange;
    }

    /// <summary>Another client's rides changed; the listen stream raises this off the UI thread.</summary>
    private void OnRemoteChange(object? sender, string collection)
    {
        if (collection == "rides") DispatcherQueue.TryEnqueue(() => _ = LoadAsync(askForNumbers: false));
    }

    private async Task LoadAsync(bool askForNumbers)
    {
        StatusBar.IsOpen = false;
        var (home, outcome) = await FirestoreHomeDataSource.LoadAsync(
            Get<UserProfileRepository>(),
            Get<RideRepository>(),
            Get<TrainingPlanRepository>(),
            Get<INextWorkoutStore>(),
            Get<EntitlementRepository>());
        LoadingRing.IsActive = false;
        LoadingRing.Visibility = Visibility.Collapsed;

        if (home is null)
        {
            ShowStatus(InfoBarSeverity.Warning, outcome switch
            {
                HomeLoadOutcome.Offline => "You are offline and nothing is saved on this PC yet. Home will fill in once you are back online.",
                HomeLoadOutcome.SignedOut => "Your session has ended. Sign in again to see your rides.",
                _ => "Could not load your rides.",
            });
            return;
        }

        // The loaded profile is the one rides, history and device pairing read from the settings.
        var settings = Get<ISettingsStore>();
        settings.Save(settings.Load() with { CachedProfile = home.Profile });

        if (outcome == HomeLoadOutcome.OkFromCache)
        {
            ShowStatus(InfoBarSeverity.Informational, "Showing what is saved on this PC. It will refresh when you are back online.");
        }

        // A rider without their own numbers is asked for them first. Coming back (saved or
        // skipped) does not ask again, so Skip really does skip.
        if (!home.Profile.HasRiderNumbers && askForNumbers)
        {
            Get<INavigationService>().Navigate(typeof(FirstRunPage), home.Profile);
            return;
        }

        var firstDay = home.Profile.FirstDayOfTheWeek == FirstDayOfTheWeek.Sunday ? DayOfWeek.Sunday : DayOfWeek.Monday;
        Render(new HomeViewModel(home, () => DateTimeOffset.UtcNow, new TrainingCalendar(TimeZoneInfo.Local, firstDay)));
    }

    private void Render(HomeViewModel model)
    {
        StatLine.Text = model.StatLine;
        Ribbon.Text = model.Ribbon;
        Ribbon.Visibility = model.Ribbon.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        HeroContext.Text = model.HeroContext;
        SuggestedName.Text = model.SuggestedName;
        SuggestedRationale.Text = model.SuggestedRationale;
        // A workout to ride shows its planned numbers; the recap shows what the ride gave back.
        Metrics.Text = model.Duration.Length > 0
            ? $"{model.Duration} · {model.Tss} TSS · IF {model.IntensityFactor} · {model.Kilojoules} kJ"
            : string.Join(" · ", model.RecapStats.Select(stat => $"{stat.Value} {stat.Label}"));
        WeekTitle.Text = model.WeekTitle;
        WeekTotals.Text = model.WeekTotals;
        FormLine.Text = model.FormLine;
        start = model.StartRequest;
        StartButton.Visibility = start is null ? Visibility.Collapsed : Visibility.Visible;
        CoachButton.Visibility = model.CanOpenCoach ? Visibility.Visible : Visibility.Collapsed;
        Body.Visibility = Visibility.Visible;
    }

    private void OnStart(object sender, RoutedEventArgs e)
    {
        if (start is not null) Get<INavigationService>().Navigate(typeof(RidePage), start);
    }

    private void OnCoach(object sender, RoutedEventArgs e) => Get<INavigationService>().Navigate(typeof(CoachPage));

    private void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }

    private static T Get<T>() => (T)App.Services.GetService(typeof(T))!;
}
