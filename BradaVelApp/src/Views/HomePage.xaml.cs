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
using BradaVel.Core.Formatting;
using BradaVel.Core.Training;
using BradaVel.Presentation.Home;
using BradaVel.Presentation.NextWorkouts;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

/// <summary>
/// The signed-in root: today's workout, recap or rest day, then the week paged, the rider's form and
/// the recent rides, as text.
/// </summary>
public sealed partial class HomePage : Page
{
    /// <summary>The rider is asked for their numbers once a launch, so Skip holds until the next.</summary>
    private static bool askedForNumbers;

    private readonly CoalescedReload reloads;
    private HomeViewModel? model;

    /// <summary>The plan this page marked complete, so a reload that still shows it does not mark it again.</summary>
    private string? completedPlanId;

    public HomePage()
    {
        InitializeComponent();
        reloads = new CoalescedReload(DispatcherQueue, LoadAsync);
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        Get<IChangeNotifier>().Changed += OnRemoteChange;
        reloads.Request();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        Get<IChangeNotifier>().Changed -= OnRemoteChange;
    }

    /// <summary>Another client's rides changed; the listen stream raises this off the UI thread.</summary>
    private void OnRemoteChange(object? sender, string collection)
    {
        if (collection == "rides") reloads.Request();
    }

    private async Task LoadAsync()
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

        if (outcome == HomeLoadOutcome.Ok)
        {
            // The live profile is the one rides, history and device pairing read from the settings;
            // a cached one may be older than what Settings just saved on this PC.
            var settings = Get<ISettingsStore>();
            settings.Save(settings.Load() with { CachedProfile = home.Profile });
            _ = Get<UserProfileRepository>().RecordClientBuildAsync(home.Profile, AppInfo.ClientBuild);
        }
        else
        {
            ShowStatus(InfoBarSeverity.Informational, "Showing what is saved on this PC. It will refresh when you are back online.");
        }

        // A rider without their own numbers is asked for them first, once a launch.
        if (!home.Profile.HasRiderNumbers && !askedForNumbers)
        {
            askedForNumbers = true;
            Get<INavigationService>().Navigate(typeof(FirstRunPage), home.Profile);
            return;
        }

        var firstDay = home.Profile.FirstDayOfTheWeek == FirstDayOfTheWeek.Sunday ? DayOfWeek.Sunday : DayOfWeek.Monday;
        model = new HomeViewModel(home, () => DateTimeOffset.UtcNow, new TrainingCalendar(TimeZoneInfo.Local, firstDay));
        Render();

        // A plan whose goal ride has passed is marked complete here, then Home shows it so.
        if (model.PlanToComplete is { } planId && planId != completedPlanId)
        {
            completedPlanId = planId;
            if ((await Get<TrainingPlanRepository>().CompleteAsync(planId)).Succeeded) await LoadAsync();
        }
    }

    private void Render()
    {
        if (model is null) return;
        StatLine.Text = model.StatLine;
        Ribbon.Text = model.Ribbon;
        Ribbon.Visibility = Show(model.Ribbon.Length > 0);
        HeroContext.Text = model.HeroContext;
        SuggestedName.Text = model.SuggestedName;
        SuggestedRationale.Text = model.SuggestedRationale;
        // A workout to ride shows its planned numbers; the recap shows what the ride gave back.
        Metrics.Text = model.Duration.Length > 0
            ? $"{model.Duration} · {model.Tss} TSS · IF {model.IntensityFactor} · {model.Kilojoules} kJ"
            : string.Join(" · ", model.RecapStats.Select(stat => $"{stat.Value} {stat.Label}"));
        RestPanel.Visibility = Show(model.Hero == HomeHero.RestDay);
        RestForm.Text = $"Form {model.RestFormValue} {model.RestFormBy}";
        RestDetail.Text = model.RestFormDetail;
        RestWeekList.ItemsSource = model.RestWeekRows
            .Select(row => row.Tss.Length > 0 ? $"{row.Day} · {row.Workout} · {row.Tss} TSS" : $"{row.Day} · {row.Workout}")
            .ToList();
        StartButton.Visibility = Show(model.StartRequest is not null);
        CoachButton.Visibility = Show(model.CanOpenCoach);
        PlanWeekButton.Visibility = Show(model.OfferPlanWeek && model.CanOpenCoach);
        CoachIntro.Visibility = Show(model.ShowCoachIntro);
        RenderWeek();
        WeekTotals.Text = $"This week: {model.WeekTotals}";
        FormLine.Text = model.FormLine;
        RecentList.ItemsSource = model.Recent.Select(ride => $"{ride.When} · {ride.Name} · {ride.Kind}\n{ride.Stats}").ToList();
        Body.Visibility = Visibility.Visible;
    }

    /// <summary>The displayed week only: paging renders this part again, without a reload.</summary>
    private void RenderWeek()
    {
        if (model is null) return;
        WeekTitle.Text = model.WeekTitle;
        NextWeekButton.IsEnabled = model.CanShowNextWeek;
        WeekNumbers.Text = $"Rides: {model.WeekRides} · Time: {model.WeekHours} · TSS: {model.WeekTss} · Day streak: {model.WeekStreak}";
        WeekDaysList.ItemsSource = model.WeekDays
            .Select(day => $"{day.Weekday} {day.DayLabel} · {Format.HoursMinutes(day.TotalSeconds)} · {(day.RideCount == 1 ? "1 ride" : $"{day.RideCount} rides")}")
            .ToList();
    }

    private void OnPreviousWeek(object sender, RoutedEventArgs e)
    {
        model?.ShowPreviousWeek();
        RenderWeek();
    }

    private void OnNextWeek(object sender, RoutedEventArgs e)
    {
        model?.ShowNextWeek();
        RenderWeek();
    }

    private void OnStart(object sender, RoutedEventArgs e)
    {
        if (model?.StartRequest is { } start) Get<INavigationService>().Navigate(typeof(RidePage), start);
    }

    /// <summary>The Coach button, and Plan my week: the coach plans the week from its page.</summary>
    private void OnCoach(object sender, RoutedEventArgs e) => Get<INavigationService>().Navigate(typeof(CoachPage));

    /// <summary>The next load reads the flag back from the profile, so the intro stays hidden.</summary>
    private async void OnDismissCoachIntro(object sender, RoutedEventArgs e)
    {
        CoachIntro.Visibility = Visibility.Collapsed;
        if (!(await Get<UserProfileRepository>().SetCoachIntroDismissedAsync(true)).Succeeded)
        {
            ShowStatus(InfoBarSeverity.Warning, "Could not save that; the coach's introduction may show again.");
        }
    }

    private void ShowStatus(InfoBarSeverity severity, string message)
    {
        StatusBar.Severity = severity;
        StatusBar.Message = message;
        StatusBar.IsOpen = true;
    }

    private static Visibility Show(bool shown) => shown ? Visibility.Visible : Visibility.Collapsed;

    private static T Get<T>() => (T)App.Services.GetService(typeof(T))!;
}
