using System;
using System.Threading.Tasks;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

using BradaVel.App.Services;
using BradaVel.Core.Ble;
using BradaVel.Core.Data;
using BradaVel.Core.Debug;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Debug;
using BradaVel.Presentation.Devices;
using BradaVel.Presentation.NextWorkouts;
using BradaVel.Presentation.Riding;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

/// <summary>
/// A workout ride: the trainer holds each second's target power (ERG) over real hardware, or a
/// simulated one. Finishing shows the post-ride summary with save, discard, the FTP test result and
/// the export. A debug scenario rides here too, on the simulated trainer, and saves nothing.
/// </summary>
public sealed partial class RidePage : Page
{
    private readonly DispatcherTimer timer = new() { Interval = TimeSpan.FromSeconds(1) };
    private IDisposable? awake;
    private RideHudViewModel? ride;
    private RideCompletionViewModel? completion;
    private BleCoordinator? coordinator;

    /// <summary>The debug scenario's controls; null on a real ride.</summary>
    private ScenarioActuator? actuator;

    /// <summary>Whether the ride started against hardware. Taken once, as on the course ride.</summary>
    private bool usingRealTrainer;

    private TrainerControl? trainer => coordinator?.Trainer;

    /// <summary>The last target sent; a tick sends none while it is still out, so sends do not queue.</summary>
    private Task sending = Task.CompletedTask;

    public RidePage()
    {
        InitializeComponent();
        timer.Tick += OnSecond;
    }

    /// <summary>Takes a <see cref="RideRequest"/>, or a <see cref="RideScenario"/> from the debug menu.</summary>
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        var scenario = e.Parameter as RideScenario;
        var request = scenario is null ? e.Parameter as RideRequest : new RideRequest(scenario.Workout);
        if (request is null) return;

        var settings = Get<ISettingsStore>();
        var profile = settings.Load().CachedProfile ?? new UserProfile();
        var hub = Get<SensorHub>();
        hub.SetSmoothingWindow(profile.PowerSmoothingSeconds);
        coordinator = Get<BleCoordinator>();
        usingRealTrainer = coordinator.IsConnected(DeviceType.SmartTrainer) || coordinator.IsConnected(DeviceType.PowerMeter);
        var simulated = scenario is null ? null : new SimulatedTrainer();
        IRideSensors sensors = simulated is not null ? simulated : usingRealTrainer ? hub : new SimulatedRideSensors(1);
        ride = new RideHudViewModel(request.Workout, profile.FtpWatts, sensors, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        if (simulated is not null)
        {
            actuator = new ScenarioActuator(ride, simulated, () => _ = EndRideAsync());
            ScenarioText.Text = $"{scenario!.Description} {scenario.Expectation}";
            ScenarioPanel.Visibility = Visibility.Visible;
        }

        completion = new RideCompletionViewModel(
            ride,
            Get<IRideStore>(),
            Get<IRideFileExporter>(),
            riderWeightKg: profile.WeightKg,
            // An accepted FTP test result becomes the cached profile's FTP, so the next ride uses it.
            onFtpApplied: ftp => settings.Save(settings.Load() with { CachedProfile = (settings.Load().CachedProfile ?? profile) with { FtpWatts = ftp } }),
            planContext: request.Plan,
            isSimulated: simulated is not null,
            queuedWorkoutId: request.QueuedWorkoutId,
            nextWorkouts: Get<INextWorkoutStore>());

        WorkoutName.Text = ride.Workout.Name;
        Profile.Workout = ride.Workout;
        awake = Get<IKeepAwake>().Acquire();
        Render();
        timer.Start();
    }

    /// <summary>A ride left before its end releases the trainer too, so it does not hold the last target.</summary>
    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        if (timer.IsEnabled && actuator is null && trainer is { Mode: TrainerControlMode.Ftms } control)
            _ = control.StopWorkoutAsync();
        timer.Stop();
        awake?.Dispose();
        awake = null;
    }

    private void OnSecond(object? sender, object e)
    {
        if (ride is null) return;
        if (!ride.Tick())
        {
            _ = EndRideAsync();
        }
        // A scenario never commands real hardware. A trainer that connects mid ride gets the next
        // second's target; TrainerControl asks for control again where it was refused or lost.
        else if (actuator is null && trainer is { Mode: TrainerControlMode.Ftms } control && sending.IsCompleted)
        {
            sending = control.SetTargetPowerAsync(ride.Progress!.TargetPowerWatts);
        }
        Render();
    }

    private void Render()
    {
        if (ride is null) return;
        IntervalLine.Text = $"{ride.IntervalLine} · {ride.IntervalName} · {ride.IntervalRemaining} left";
        Readings.Text = $"{ride.Power} W · target {ride.Target} W · {ride.Cadence} rpm · {ride.HeartRate} bpm";
        Totals.Text = $"{ride.Time} · {ride.Tss} TSS · {ride.Kilojoules} kJ";
        Profile.CompletedFraction = ride.CompletedFraction;
        PauseButton.Content = ride.State == WorkoutState.Paused ? "Resume" : "Pause";
        StatusText.Text = actuator is not null
            ? "Debug scenario · simulated trainer, nothing is saved"
            : usingRealTrainer
                ? trainer?.CanControl ?? false ? "Trainer connected · ERG" : "Trainer connected · no ERG control"
                : "Simulated trainer — connect one in Devices";
    }

    private void OnPause(object sender, RoutedEventArgs e)
    {
        if (ride?.State == WorkoutState.Paused) ride.Resume(); else ride?.Pause();
        Render();
    }

    private void OnSkip(object sender, RoutedEventArgs e)
    {
        // A scenario's actions go through its actuator.
        if (actuator is not null) actuator.SkipInterval(); else ride?.SkipInterval();
        Render();
    }

    private void OnFinish(object sender, RoutedEventArgs e)
    {
        if (actuator is not null) actuator.Finish(); else _ = EndRideAsync();
    }

    private void OnErgToggled(object sender, RoutedEventArgs e) => actuator?.SetErg(ErgSwitch.IsOn);

    private void OnStopPedaling(object sender, RoutedEventArgs e) => actuator?.StopPedaling();

    private void OnResumePedaling(object sender, RoutedEventArgs e) => actuator?.ResumePedaling();

    private void OnDropHeartRate(object sender, RoutedEventArgs e) => actuator?.DropHeartRate();

    private void OnRestoreHeartRate(object sender, RoutedEventArgs e) => actuator?.RestoreHeartRate();

    /// <summary>
    /// Ends the ride once (the running timer marks a ride not yet ended), releases the trainer and
    /// the keep-awake, and hands the ride to the completion view model.
    /// </summary>
    private async Task EndRideAsync()
    {
        if (ride is null || completion is null || !timer.IsEnabled) return;
        timer.Stop();
        awake?.Dispose();
        awake = null;
        var completed = ride.IsComplete;
        ride.Stop();
        Render();
        if (actuator is null && trainer is { Mode: TrainerControlMode.Ftms } control)
            await control.StopWorkoutAsync();

        SummaryScrim.Visibility = Visibility.Visible;
        SummaryTitle.Text = completed ? "Workout complete" : "Ride finished";
        SummaryStats.Text = Totals.Text;
        // Started before the render, so an automatic save shows its "Saving…" at once.
        var finishing = completion.FinishAsync();
        RenderSummary();
        await finishing;
        RenderSummary();
    }

    private void RenderSummary()
    {
        if (completion is null) return;
        var state = completion.State;
        SummaryMessage.Text = completion.Message;
        // Asking offers save and discard, a failed save offers both again; while saving nothing is
        // offered; once saved, discarded or with nothing to save, only Done.
        SaveButton.Visibility = Show(state is RideCompletionState.AwaitingDecision or RideCompletionState.Failed);
        SaveButton.Content = completion.CanRetry ? "Try again" : "Save ride";
        DiscardButton.Visibility = SaveButton.Visibility;
        DoneButton.Visibility = Show(state is RideCompletionState.Saved or RideCompletionState.Discarded or RideCompletionState.NothingToSave);
        FtpPanel.Visibility = Show(completion.FtpResult is not null);
        FtpText.Text = completion.FtpResult is { } ftp ? $"New FTP {ftp.NewFtp} W (was {ftp.OldFtp} W)" : string.Empty;
        ExportedPathText.Text = completion.ExportedPath is null ? string.Empty : $".fit file for Strava: {completion.ExportedPath}";
    }

    private async void OnSaveRide(object sender, RoutedEventArgs e)
    {
        if (completion is null) return;
        var saving = completion.SaveAsync();
        RenderSummary();
        await saving;
        RenderSummary();
    }

    private async void OnAcceptFtp(object sender, RoutedEventArgs e)
    {
        if (completion is null) return;
        await completion.AcceptFtpAsync();
        RenderSummary();
    }

    private void OnRejectFtp(object sender, RoutedEventArgs e)
    {
        completion?.RejectFtp();
        RenderSummary();
    }

    private void OnDiscard(object sender, RoutedEventArgs e)
    {
        completion?.Discard();
        Get<INavigationService>().GoBack();
    }

    private void OnDone(object sender, RoutedEventArgs e) => Get<INavigationService>().GoBack();

    private static Visibility Show(bool shown) => shown ? Visibility.Visible : Visibility.Collapsed;

    private static T Get<T>() => (T)App.Services.GetService(typeof(T))!;
}
