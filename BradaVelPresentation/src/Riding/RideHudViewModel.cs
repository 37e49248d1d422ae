using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using BradaVel.Core.Data;
using BradaVel.Core.Formatting;
using BradaVel.Core.Workouts;

namespace BradaVel.Presentation.Riding;

/// <summary>
/// Live ViewModel for a ride in progress, built on the MVVM CommunityToolkit.
/// Each <see cref="Tick"/> advances the workout one second, samples the
/// trainer, and keeps every indicator’s text current.
/// </summary>
public sealed partial class RideHudViewModel : ObservableObject, IFinishedRide
{
    private readonly WorkoutStateMachine _machine;
    private readonly IRideSensors _sensors;
    private readonly RecordingSampler _sampler;
    private readonly int _ftpWatts;
    private readonly long _startEpochMillis;
    private int _elapsedSeconds;
    private int _skippedSeconds;

    public WorkoutState State { get; private set; } = WorkoutState.Riding;

    [ObservableProperty] private string _power = "0";
    [ObservableProperty] private string _target = "0";
    [ObservableProperty] private string _cadence = "0";
    [ObservableProperty] private string _heartRate = "0";
    [ObservableProperty] private string _time = "0:00";
    [ObservableProperty] private string _intervalRemaining = "0:00";
    [ObservableProperty] private string _tss = "0";
    [ObservableProperty] private string _kilojoules = "0";
    [ObservableProperty] private string _intervalLine = string.Empty;
    [ObservableProperty] private string _intervalName = string.Empty;

    public RideHudViewModel(
        WorkoutDefinition workout,
        int ftpWatts,
        IRideSensors sensors,
        long startEpochMillis)
    {
        // The machine and the planned metrics both use this FTP-scaled copy, not the workout
        // passed in.
        Workout = workout.WithFtp(ftpWatts);
        _ftpWatts = ftpWatts;
        _sensors = sensors;
        _startEpochMillis = startEpochMillis;
        _machine = new WorkoutStateMachine(Workout);
        _sampler = new RecordingSampler(startEpochMillis, null, 5);
        // Seed the indicators with the workout's first target — no sample
        // yet, so the sensor columns stay at zero.
        Refresh();
    }

    public WorkoutDefinition Workout { get; }

    public WorkoutProgress? Progress { get; private set; }

    public bool IsComplete => State == WorkoutState.Done;

    public double CompletedFraction
    {
        get
        {
            // Guards against division by zero when there is no planned duration. For example, 900
            // of 1800 seconds gives 0.5.
            if (Workout.TotalDurationSeconds <= 0) return 0.0;
            return Math.Clamp(
                (double)_elapsedSeconds / Workout.TotalDurationSeconds,
                0.0,
                1.0);
        }
    }

    /// <summary>
    /// Advances the workout one second, samples the trainer, and refreshes
    /// every indicator. Returns false once the workout is complete.
    /// </summary>
    public bool Tick()
    {
        // Paused still answers true so the caller keeps ticking, but elapsed time only advances
        // while riding; only Done answers false.
        if (State != WorkoutState.Riding) return State != WorkoutState.Done;
        _elapsedSeconds++;
        var target = _machine.ProgressAtElapsed(_elapsedSeconds, State).TargetPowerWatts;
        var sample = _sensors.Sample(_elapsedSeconds, target);
        // Update comes before SampleUpTo so the points recorded through this second carry this
        // tick's readings.
        _sampler.Update(sample.PowerWatts, sample.HeartRate, sample.Cadence);
        _sampler.SampleUpTo(_elapsedSeconds, target);
        // Completion is checked after sampling so the final second is still recorded.
        if (_machine.IsCompleteAtElapsed(_elapsedSeconds))
        {
            State = WorkoutState.Done;
        }
        // Only Tick passes a sample; the other actions leave the power, cadence and heart-rate
        // text at their last values.
        Refresh(sample);
        return !IsComplete;
    }

    public void Pause()
    {
        if (State == WorkoutState.Riding)
        {
            State = WorkoutState.Paused;
            Refresh();
        }
    }

    public void Resume()
    {
        if (State == WorkoutState.Paused)
        {
            State = WorkoutState.Riding;
            Refresh();
        }
    }

    /// <summary>Ends the ride.</summary>
    public void Stop()
    {
        // Stop applies from any state, including Paused, without any check.
        State = WorkoutState.Done;
        Refresh();
    }

    /// <summary>Jumps forward to the start of the next interval.</summary>
    public void SkipInterval()
    {
        // A free ride has no intervals to skip to.
        if (State == WorkoutState.Done || _machine.IsFreeRide) return;
        var index = _machine.IntervalIndexAtElapsed(_elapsedSeconds);
        var next = index + 1;
        // Skipping from the last interval ends the ride instead of jumping.
        if (next >= Workout.Intervals.Length)
        {
            Stop();
            return;
        }
        var target = _machine.StartSecondsOfInterval(next);
        // Skipped time still counts toward elapsed, but the sampler records nothing for it. For
        // example, skipping from 120 s to an interval starting at 300 s adds 180.
        _skippedSeconds += target - _elapsedSeconds;
        _elapsedSeconds = target;
        Refresh();
    }

    /// <summary>Seconds fast-forwarded past with “Skip Interval”.</summary>
    public int SkippedSeconds => _skippedSeconds;

    public int FtpWatts => _ftpWatts;

    public IReadOnlyList<RecordedDataPoint> Samples => _sampler.Samples;

    /// <summary>True iff the ride is worth keeping.</summary>
    public bool ShouldAutoSave =>
        RideSaveDecision.ShouldAutoSave(Workout, Progress);

    /// <summary>
    /// The ride to persist for this workout — recorded metrics paired with the
    /// workout’s planned metrics, tagged with the plan it was done under.
    /// </summary>
    public Ride? BuildRide(string? planId = null, string? scheduledWorkoutId = null)
    {
        // A free ride has no plan to compare against, so no planned metrics are attached.
        var planned = Workout.IsFreeRide
            ? null
            : WorkoutDefinitionMetrics.PlannedMetrics(Workout);
        return RideFactory.MakeRide(
            Workout.Name,
            _startEpochMillis,
            _ftpWatts,
            Samples,
            planId: planId,
            scheduledWorkoutId: scheduledWorkoutId,
            plannedMetrics: planned);
    }

    /// <summary>
    /// The ride’s FTP-test estimate, or null when the workout isn’t a test
    /// or no estimate can be made.
    /// </summary>
    public FtpTestResult? EstimateFtpTest()
    {
        if (Workout.FtpTest is not { } kind) return null;
        if (FtpEstimator.Estimate(kind, Samples, Workout) is not { } ftp) return null;
        return new FtpTestResult { Kind = kind, OldFtp = _ftpWatts, NewFtp = ftp };
    }

    private void Refresh(RideSensorSample? sample = null)
    {
        Progress = _machine.ProgressAtElapsed(_elapsedSeconds, State);
        if (sample is { } s)
        {
            // Invariant culture keeps the numbers free of locale grouping and separators.
            Power = s.PowerWatts.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Cadence = s.Cadence.ToString(System.Globalization.CultureInfo.InvariantCulture);
            HeartRate = s.HeartRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        Target = Progress!.TargetPowerWatts.ToString(System.Globalization.CultureInfo.InvariantCulture);
        Time = BradaVel.Core.Formatting.Format.Duration(Progress.TotalElapsedSeconds);
        IntervalRemaining = BradaVel.Core.Formatting.Format.Duration(
            Progress.IntervalRemainingSeconds);
        IntervalName = Progress.CurrentIntervalName;
        IntervalLine = _machine.IsFreeRide
            ? "Free ride"
            : $"Interval {Progress.CurrentIntervalIndex + 1} of {Progress.TotalIntervals}";
        Tss = LiveWorkoutEnergy.Tss(_sampler.Samples, _ftpWatts)
            .ToString(System.Globalization.CultureInfo.InvariantCulture);
        Kilojoules = LiveWorkoutEnergy.Kilojoules(_sampler.Samples)
            .ToString(System.Globalization.CultureInfo.InvariantCulture);
        // An empty name raises change for every property, which also covers State, Progress,
        // IsComplete and CompletedFraction, since they raise nothing themselves.
        OnPropertyChanged(string.Empty);
    }
}
