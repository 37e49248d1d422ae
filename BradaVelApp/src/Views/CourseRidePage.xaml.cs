using System;
using System.Threading.Tasks;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

using BradaVel.App.Controls;
using BradaVel.App.Services;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Presentation.Courses;
using BradaVel.Presentation.Devices;
using BradaVel.Presentation.NextWorkouts;
using BradaVel.Presentation.Riding;
using BradaVel.Presentation.Settings;

namespace BradaVel.App.Views;

/// <summary>
/// A course ride: the trainer grades the road so the climbs come to the rider, over real hardware
/// or a simulated one. Finishing shows the post-ride summary with save, discard and export.
/// </summary>
public sealed partial class CourseRidePage : Page
{
    private IDisposable? awake;
    private CourseRideViewModel? ride;
    private RideCompletionViewModel? completion;
    private readonly DispatcherTimer timer = new() { Interval = TimeSpan.FromSeconds(1) };

    /// <summary>The device coordinator whose trainer receives the road grade.</summary>
    private BleCoordinator? coordinator;

    private BradaVel.Presentation.Devices.TrainerControl? trainer => coordinator?.Trainer;

    /// <summary>
    /// The trainer we last armed for this course. When hardware connects mid ride — a rider who landed
    /// on the course page before pairing their trainer — it is different from this and the simulator
    /// has to hand over. Initialised in <see cref="OnNavigatedTo"/>.
    /// </summary>
    private TrainerControl? lastTrainer;

    /// <summary>
    /// Gives a trainer that needs it the chance to resend its setpoint, three times a second.
    /// </summary>
    private readonly DispatcherTimer resendTimer = new() { Interval = TimeSpan.FromSeconds(1.0 / 3.0) };

    private double lastGrade;

    /// <summary>The rider weight the trainer's simulation physics is set up with, so a hardware switch can re-arm with it.</summary>
    private int riderWeightKg;

    /// <summary>Whether the ride started against hardware. Taken once so a device connecting on the page does not change how it is paced.</summary>
    private bool usingRealTrainer;

    public CourseRidePage()
    {
        this.InitializeComponent();
        timer.Tick += OnSecond;
        resendTimer.Tick += OnResendTick;
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Without a CourseRideRequest the page stays empty and no timers run.
        if (e.Parameter is not CourseRideRequest request) return;

        var store = (ISettingsStore)App.Services.GetService(typeof(ISettingsStore))!;
        // A default profile stands in when none is cached.
        var profile = store.Load().CachedProfile ?? new UserProfile();
        coordinator = (BleCoordinator)App.Services.GetService(typeof(BleCoordinator))!;

        ((SensorHub)App.Services.GetService(typeof(SensorHub))!).SetSmoothingWindow(profile.PowerSmoothingSeconds);

        // Hardware means a connected trainer or power meter. This is read once, so a device that
        // connects mid ride changes neither the sensors nor the status wording.
        usingRealTrainer = coordinator.IsConnected(BradaVel.Core.Ble.DeviceType.SmartTrainer) ||
                           coordinator.IsConnected(BradaVel.Core.Ble.DeviceType.PowerMeter);
        // Seeds the reference check in OnSecond; a trainer that appears or changes later is
        // re-armed there.
        lastTrainer = trainer;
        riderWeightKg = profile.WeightKg;
        ride = new CourseRideViewModel(request.Course,
                                       profile.FtpWatts,
                                       profile.WeightKg,
                                       usingRealTrainer ? (IRideSensors)App.Services.GetService(typeof(SensorHub))!
                                                        : new SimulatedRideSensors(1),
                                       DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                                       () => profile.Units,
                                       warmupSeconds: request.WarmupSeconds,
                                       sendGrade: SendGrade,
                                       difficultyFactor: profile.TrainerDifficultyPercent / 100.0);

        if (trainer?.CanControl ?? false)
        {
            // Set up the trainer's simulation physics for the rider's weight.
            _ = trainer.ConfigureSimPhysicsAsync(profile.WeightKg);
            resendTimer.Start();
        }

        completion = new RideCompletionViewModel(
            ride,
            (IRideStore)App.Services.GetService(typeof(IRideStore))!,
            (IRideFileExporter)App.Services.GetService(typeof(IRideFileExporter))!,
            riderWeightKg: profile.WeightKg);

        CourseName.Text = request.Course.Name;
        Profile.Preview = BradaVel.Core.Courses.CoursePreviewFactory.Preview(request.Course);
        var route = CourseRoute.Coordinates(request.Course);
        Route.Coordinates = route;
        // The route sketch is hidden for a course without coordinates.
        RouteBox.Visibility = route.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        SkipWarmupButton.Visibility = request.WarmupSeconds > 0 ? Visibility.Visible : Visibility.Collapsed;
        SpeedUnit.Text = profile.Units == Units.Metric ? "KM/H" : "MPH";

        awake = ((IKeepAwake)App.Services.GetService(typeof(IKeepAwake))!).Acquire();
        Render();
        timer.Start();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        // Both timers and the keep-awake lock end when the page is left, and a ride still running
        // takes the trainer out of the course workout, as finishing does.
        if (timer.IsEnabled) _ = ReleaseTrainerAsync();
        timer.Stop();
        awake?.Dispose();
        awake = null;
        resendTimer.Stop();
    }

    private void OnSecond(object? sender, object e)
    {
        if (ride is null) return;
        var current = trainer;
        // A reference comparison, so a trainer that reconnects as a new object is re-armed too. If
        // the new trainer cannot take control, nothing is sent to it.
        if (!ReferenceEquals(current, lastTrainer))
        {
            lastTrainer = current;
            if (current?.CanControl == true)
            {
                // Not awaited; the tick carries on while physics and grade are sent.
                _ = ReArmAsync(current);
                resendTimer.Start();
            }
        }
        // Tick returns false once the ride is over. The timer stops first so no later tick starts
        // a second finish.
        if (!ride.Tick())
        {
            timer.Stop();
            _ = FinishAsync();
        }
        Render();
    }

    /// <summary>
    /// Pushes road grade to the trainer and remembers it for a re-arm.
    /// </summary>
    private void SendGrade(double gradePercent)
    {
        // Stored before sending, so a re-arm repeats this grade even if this send fails.
        lastGrade = gradePercent;
        _ = trainer?.SetSimGradeAsync(gradePercent);
    }

    private async Task ReArmAsync(TrainerControl control)
    {
        // Physics first, so the new trainer has the rider weight before it gets a grade.
        await control.ConfigureSimPhysicsAsync(riderWeightKg);
        await control.SetSimGradeAsync(lastGrade);
    }

    private void OnResendTick(object? sender, object e)
    {
        if (trainer?.NeedsResendTick == true)
            _ = trainer.ResendTickAsync();
    }

    private void Render()
    {
        if (ride is null) return;

        PowerValue.Text = ride.Power;
        GradeValue.Text = ride.Grade;
        SpeedValue.Text = ride.Speed;
        HeartRateValue.Text = ride.HeartRate;
        TimeValue.Text = ride.Time;
        DistanceValue.Text = ride.Distance;
        AscentValue.Text = ride.Ascent;
        CadenceValue.Text = ride.Cadence;
        PhaseLine.Text = ride.PhaseLine;
        Profile.CompletedFraction = ride.FractionComplete;
        Announce();

        // Skipping is only possible during warm-up.
        SkipWarmupButton.IsEnabled = ride.Progress.Phase == CourseRidePhase.Warmup;
        StatusText.Text = ride.IsFinished
            ? "Course complete"
            : usingRealTrainer
                ? trainer?.CanControl ?? false ? "Trainer connected · road grade" : "Trainer connected · no grade control"
                : "Simulated trainer — connect one in Devices";
    }

    private void Announce()
    {
        if (ride is null) return;
        AutomationProperties.SetName(PowerTile, $"Power {ride.Power} watts");
        AutomationProperties.SetName(GradeTile, $"Gradient {ride.Grade}");
        AutomationProperties.SetName(SpeedTile, $"Speed {ride.Speed} {SpeedUnit.Text}");
        AutomationProperties.SetName(HeartRateTile, $"Heart rate {ride.HeartRate} beats per minute");
        AutomationProperties.SetName(TimeTile, $"Elapsed {ride.Time}");
        AutomationProperties.SetName(DistanceTile, $"Distance {ride.Distance}");
        AutomationProperties.SetName(AscentTile, $"Climbed {ride.Ascent}");
        AutomationProperties.SetName(CadenceTile, $"Cadence {ride.Cadence} rpm");
        AutomationProperties.SetName(Profile, $"Elevation profile for {ride.Course.Name}, {ride.PhaseLine}");
    }

    private void OnSkipWarmup(object sender, RoutedEventArgs e)
    {
        ride?.SkipWarmup();
        Render();
    }

    private async void OnFinish(object sender, RoutedEventArgs e)
    {
        timer.Stop();
        ride?.Stop();
        Render();
        await FinishAsync();
    }

    /// <summary>
    /// Once the ride is over the trainer is taken out of the course workout, so the next ride does
    /// not inherit this course's grade.
    /// </summary>
    private async Task ReleaseTrainerAsync()
    {
        // Stopped before the workout ends, so no resend reaches the trainer after it has left the
        // course.
        resendTimer.Stop();
        if (trainer?.CanControl == true)
            await trainer.StopWorkoutAsync();
    }

    private async Task FinishAsync()
    {
        if (ride is null || completion is null) return;

        // The trainer is released before the summary shows and before the ride is handed to
        // completion.
        await ReleaseTrainerAsync();

        SummaryScrim.Visibility = Visibility.Visible;
        // IsFinished means the whole course was ridden; Finish pressed early gives "Ride
        // finished".
        SummaryTitle.Text = ride.IsFinished ? "Course complete" : "Ride finished";
        SummaryStats.Text = $"{ride.Time}  ·  {ride.Distance}  ·  {ride.Ascent} climbed";

        // Rendered before the await too, so an automatic save shows as saving while it runs.
        var finishing = completion.FinishAsync();
        RenderSummary();
        await finishing;
        RenderSummary();
    }

    private void RenderSummary()
    {
        if (completion is null) return;

        SummaryMessage.Text = completion.Message;
        var saving = completion.State == RideCompletionState.Saving;
        var open = saving || completion.State is RideCompletionState.AwaitingDecision or RideCompletionState.Failed;

        // Asking offers Save and Discard; a failure relabels Save as "Try again". While saving
        // both show disabled. Saved, discarded and nothing to save leave only Done.
        SaveButton.Visibility = open ? Visibility.Visible : Visibility.Collapsed;
        SaveButton.Content = completion.CanRetry ? "Try again" : "Save ride";
        DiscardButton.Visibility = open ? Visibility.Visible : Visibility.Collapsed;
        DoneButton.Visibility = open ? Visibility.Collapsed : Visibility.Visible;

        SaveButton.IsEnabled = !saving;
        DiscardButton.IsEnabled = !saving;
        // Empty when nothing has been exported.
        ExportedPathText.Text = completion.ExportedPath is null ? string.Empty : $".fit file for Strava: {completion.ExportedPath}";
    }

    private async void OnSaveRide(object sender, RoutedEventArgs e)
    {
        if (completion is null) return;
        // Rendering before the await shows the in-progress state; rendering after shows the
        // outcome.
        var saving = completion.SaveAsync();
        RenderSummary();
        await saving;
        RenderSummary();
    }

    private void OnDiscard(object sender, RoutedEventArgs e)
    {
        // Discards first, then leaves the page.
        completion?.Discard();
        Navigation.GoBack();
    }

    private void OnDone(object sender, RoutedEventArgs e) => Navigation.GoBack();

    private static INavigationService Navigation => (INavigationService)App.Services.GetService(typeof(INavigationService))!;
}
