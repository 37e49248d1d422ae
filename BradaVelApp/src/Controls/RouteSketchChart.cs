using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace BradaVel.App.Controls;

/// <summary>
/// Sketches a course's route from above as one line, fitted into the control with its proportions
/// kept. Longitude is narrowed by the cosine of the route's mean latitude, so a route far from the
/// equator is not stretched sideways.
/// </summary>
public sealed class RouteSketchChart : Canvas
{
    public static readonly DependencyProperty CoordinatesProperty =
        DependencyProperty.Register(nameof(Coordinates), typeof(object), typeof(RouteSketchChart),
            new PropertyMetadata(null, (d, _) => ((RouteSketchChart)d).Rebuild()));

    public RouteSketchChart()
    {
        SizeChanged += (_, _) => Rebuild();
    }

    /// <summary>The route as (latitude, longitude) pairs, as CourseRoute.Coordinates gives it; anything else leaves it empty.</summary>
    public object? Coordinates
    {
        get => GetValue(CoordinatesProperty);
        set => SetValue(CoordinatesProperty, value);
    }

    private void Rebuild()
    {
        Children.Clear();
        const double Margin = 8;
        double width = ActualWidth - (2 * Margin);
        double height = ActualHeight - (2 * Margin);
        if (Coordinates is not IReadOnlyList<(double Latitude, double Longitude)> route || route.Count < 2
            || width <= 0 || height <= 0)
        {
            return;
        }

        double squeeze = Math.Cos(route.Average(c => c.Latitude) * Math.PI / 180);
        double minX = route.Min(c => c.Longitude) * squeeze, maxX = route.Max(c => c.Longitude) * squeeze;
        double minLat = route.Min(c => c.Latitude), maxLat = route.Max(c => c.Latitude);
        // One scale for both axes keeps the shape; the tiny floor stops a straight north-south or
        // east-west route dividing by zero.
        double scale = Math.Min(width / Math.Max(maxX - minX, 1e-9), height / Math.Max(maxLat - minLat, 1e-9));
        // Centred in whichever direction the route leaves room.
        double left = Margin + ((width - ((maxX - minX) * scale)) / 2);
        double top = Margin + ((height - ((maxLat - minLat) * scale)) / 2);

        var line = new Polyline
        {
            Stroke = (Brush)Application.Current.Resources["AccentFillColorDefaultBrush"],
            StrokeThickness = 2,
            StrokeLineJoin = PenLineJoin.Round,
        };
        foreach (var (latitude, longitude) in route)
        {
            // North is up, so latitude counts down from the top.
            line.Points.Add(new Point(left + ((longitude * squeeze) - minX) * scale, top + ((maxLat - latitude) * scale)));
        }

        Children.Add(line);
    }
}
