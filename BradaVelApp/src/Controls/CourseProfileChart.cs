using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using System;
using Windows.Foundation;
using BradaVel.Core.Courses;

namespace BradaVel.App.Controls;

/// <summary>
/// Draws a course's elevation profile as a filled silhouette across the control's width, with the
/// part already ridden (<see cref="CompletedFraction"/>, 0–1) in the accent colour over the rest.
/// </summary>
public sealed class CourseProfileChart : Grid
{
    public static readonly DependencyProperty PreviewProperty =
        DependencyProperty.Register(nameof(Preview), typeof(object), typeof(CourseProfileChart),
            new PropertyMetadata(null, (d, _) => ((CourseProfileChart)d).Rebuild()));

    public static readonly DependencyProperty CompletedFractionProperty =
        DependencyProperty.Register(nameof(CompletedFraction), typeof(double), typeof(CourseProfileChart),
            new PropertyMetadata(0.0, (d, _) => ((CourseProfileChart)d).ClipRidden()));

    /// <summary>The accent copy of the silhouette, clipped to the ridden distance.</summary>
    private Polygon? ridden;

    public CourseProfileChart()
    {
        // The silhouette is scaled to the control's size, so it is redrawn on resize.
        SizeChanged += (_, _) => Rebuild();
    }

    /// <summary>A <see cref="CoursePreview"/> to draw; anything else leaves the chart empty.</summary>
    public object? Preview
    {
        get => GetValue(PreviewProperty);
        set => SetValue(PreviewProperty, value);
    }

    /// <summary>0–1 fraction of the course distance ridden so far.</summary>
    public double CompletedFraction
    {
        get => (double)GetValue(CompletedFractionProperty);
        set => SetValue(CompletedFractionProperty, value);
    }

    private void Rebuild()
    {
        // Cleared first, so a missing or flat course leaves the chart blank instead of stale.
        Children.Clear();
        ridden = null;

        double width = ActualWidth;
        double height = ActualHeight > 0 ? ActualHeight : Height;
        if (Preview is not CoursePreview preview || preview.Points.Count < 2 || preview.LengthMeters <= 0
            || width <= 0 || double.IsNaN(height) || height <= 0)
        {
            return;
        }

        // At least a metre of range, so a flat course draws as a strip along the bottom rather than
        // dividing by zero; the top tenth is left free so the highest point does not touch the edge.
        double range = Math.Max(preview.MaxElevationMeters - preview.MinElevationMeters, 1);
        Polygon Silhouette(string brushKey)
        {
            // Each shape gets its own point collection; WinUI does not share one between shapes.
            var outline = new PointCollection { new Point(0, height) };
            foreach (var point in preview.Points)
            {
                outline.Add(new Point(
                    point.DistanceMeters / preview.LengthMeters * width,
                    height - ((point.ElevationMeters - preview.MinElevationMeters) / range * height * 0.9)));
            }

            outline.Add(new Point(width, height));
            return new Polygon { Points = outline, Fill = Brush(brushKey) };
        }

        var ahead = Silhouette("ControlStrongFillColorDefaultBrush");
        ahead.Opacity = 0.4;
        Children.Add(ahead);
        ridden = Silhouette("AccentFillColorDefaultBrush");
        Children.Add(ridden);
        ClipRidden();
    }

    private void ClipRidden()
    {
        if (ridden is null)
        {
            return;
        }

        var fraction = Math.Clamp(CompletedFraction, 0, 1);
        ridden.Clip = new RectangleGeometry { Rect = new Rect(0, 0, ActualWidth * fraction, Math.Max(ActualHeight, 0)) };
    }

    private static Brush Brush(string key) => (Brush)Application.Current.Resources[key];
}
