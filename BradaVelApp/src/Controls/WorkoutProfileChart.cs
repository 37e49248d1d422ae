using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using System;
using System.Linq;
using BradaVel.Core.Workouts;

namespace BradaVel.App.Controls;

/// <summary>
/// Renders a workout as a bar-style power profile: one column per interval, column width
/// proportional to the interval's duration and bar height proportional to its FTP percentage
/// (scaled to the highest interval). An optional <see cref="CompletedFraction"/> (0–1) dims the
/// bars of intervals that are already fully completed.
/// </summary>
public sealed class WorkoutProfileChart : Grid
{
    public static readonly DependencyProperty WorkoutProperty =
        DependencyProperty.Register(nameof(Workout), typeof(object), typeof(WorkoutProfileChart),
            new PropertyMetadata(null, (d, _) => ((WorkoutProfileChart)d).Rebuild()));

    public static readonly DependencyProperty CompletedFractionProperty =
        DependencyProperty.Register(nameof(CompletedFraction), typeof(double), typeof(WorkoutProfileChart),
            new PropertyMetadata(0.0, (d, _) => ((WorkoutProfileChart)d).Rebuild()));

    public WorkoutProfileChart()
    {
        ColumnSpacing = 2;
        // Bar heights depend on the available height, so rebuild on resize too.
        SizeChanged += (_, _) => Rebuild();
    }

    /// <summary>A <see cref="WorkoutDefinition"/> to draw; anything else leaves the chart empty.</summary>
    public object? Workout
    {
        get => GetValue(WorkoutProperty);
        set => SetValue(WorkoutProperty, value);
    }

    /// <summary>0–1 fraction of the session elapsed; intervals completed before this point are dimmed.</summary>
    public double CompletedFraction
    {
        get => (double)GetValue(CompletedFractionProperty);
        set => SetValue(CompletedFractionProperty, value);
    }

    /// <summary>
    /// The highest interval power in percent-FTP — the value that maps to full bar height.
    /// </summary>
    private static double CeilingPercent(WorkoutDefinition workout) =>
        Math.Max(1.0, workout.Intervals.Max(i => i.TargetPowerPercentFtp));

    private void Rebuild()
    {
        // Clearing before the early returns means a null, non-workout or empty workout leaves the
        // chart blank instead of showing stale bars.
        Children.Clear();
        ColumnDefinitions.Clear();

        if (Workout is not WorkoutDefinition workout || workout.Intervals.Length == 0)
            return;

        // ActualHeight is 0 before the first layout pass, so an explicit Height is used then; if
        // neither is set, nothing is drawn until SizeChanged fires.
        double height = ActualHeight > 0 ? ActualHeight : Height;
        if (double.IsNaN(height) || height <= 0)
            return;

        // Bars scale to the highest target, e.g. targets 60, 120 give heights of half and full.
        double ceilingPercent = CeilingPercent(workout);
        // Clamped to at least 1 so a zero-length workout gives an elapsed time of zero rather than
        // NaN.
        int totalSeconds = Math.Max(workout.TotalDurationSeconds, 1);
        double elapsedCompleted = CompletedFraction * totalSeconds;
        int elapsed = 0;

        for (int i = 0; i < workout.Intervals.Length; i++)
        {
            WorkoutIntervalDef interval = workout.Intervals[i];
            // Zero-length intervals still get a column so the column index stays equal to the
            // interval index.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Math.Max(interval.DurationSeconds, 1), GridUnitType.Star) });

            elapsed += interval.DurationSeconds;
            // Only intervals that have fully ended are dimmed, e.g. total 600 s at 0.5 gives 300
            // s, so an interval ending at 360 s stays bright.
            bool passed = elapsedCompleted >= elapsed;

            var bar = new Rectangle
            {
                Fill = ZoneBrush(interval.Zone),
                Opacity = passed ? 0.35 : 1.0,
                VerticalAlignment = VerticalAlignment.Bottom,
                RadiusX = 2,
                RadiusY = 2,
                Height = Math.Max(2, height * (interval.TargetPowerPercentFtp / ceilingPercent)),
            };
            SetColumn(bar, i);
            Children.Add(bar);
        }
    }

    private static Brush ZoneBrush(PowerZone zone)
    {
        string key = zone switch
        {
            PowerZone.Recovery => "ZoneRecoveryBrush",
            PowerZone.Endurance => "ZoneEnduranceBrush",
            PowerZone.Tempo => "ZoneTempoBrush",
            PowerZone.Threshold => "ZoneThresholdBrush",
            PowerZone.VO2Max => "ZoneVo2MaxBrush",
            PowerZone.Anaerobic => "ZoneAnaerobicBrush",
            _ => "ZoneRecoveryBrush",
        };
        // Every key above must exist in the application resources.
        return (Brush)Application.Current.Resources[key];
    }
}
